// Stand-in for SQL Server (stubs/sqlserver): one client connection. Answers PRELOGIN (no encryption),
// LOGIN7, SQL batches, RPC (sp_executesql and procedures by name), transaction-manager requests and
// attention; keeps the PostgreSQL connection and transaction the client's requests run in.
using System.Net.Sockets;
using System.Text;
using Npgsql;

namespace SqlServerStandIn;

public sealed class Session
{
    static int _nextSpid = 51;
    static long _nextTx;

    readonly Settings _settings;
    readonly TdsStream _io;
    public readonly int Spid = Interlocked.Increment(ref _nextSpid);
    public NpgsqlConnection Conn;
    public NpgsqlTransaction Tx;
    public int TranCount;
    public Catalog Catalog;
    public readonly HashSet<string> Savepoints = new();
    byte[] _txDescriptor = new byte[8];

    public Session(Settings settings, Stream stream) { _settings = settings; _io = new TdsStream(stream); }

    public void Run()
    {
        Task<(byte Type, byte Status, byte[] Data)?> pending = null;
        try
        {
            while (true)
            {
                var m = pending != null ? pending.Result : _io.Read();
                pending = null;
                if (m == null) break;
                var (type, status, data) = m.Value;
                if (Trace) Console.Error.WriteLine($"[spid {Spid}] {DateTime.Now:HH:mm:ss.fff} message {type} status {status} {data.Length} bytes");
                // A reset here only ends the transaction, and with the keep-transaction flag it
                // does nothing. SQL Server's connection reset also clears session state such as
                // temporary tables and SET options.
                if ((status & 0x08) != 0 || (status & 0x10) != 0) Reset((status & 0x10) != 0);
                var w = new TokenWriter();
                switch (type)
                {
                    case Pkt.PreLogin: _io.Write(Pkt.Reply, PreLoginReply()); continue;
                    case Pkt.Login7: if (!Login(data, w)) { _io.Write(Pkt.Reply, w.ToArray()); return; } break;
                    case Pkt.SqlBatch or Pkt.Rpc or Pkt.TransMgr:
                        {
                            if (Trace && type == Pkt.SqlBatch) Console.Error.WriteLine($"[spid {Spid}] batch: {Encoding.Unicode.GetString(data, 22, data.Length - 22)}");
                            // run the request while watching for the client's next message (an attention)
                            Cancelled = false;
                            var work = Task.Run(() =>
                            {
                                if (type == Pkt.SqlBatch) Batch(data, w);
                                else if (type == Pkt.Rpc) Rpc(data, w);
                                else TransMgr(data, w);
                            });
                            pending = Task.Run(() => _io.Read());
                            if (Task.WaitAny(work, pending) == 1 && !work.IsCompleted)
                            {
                                var next = pending.Result;
                                if (next == null) { Cancel(); try { work.Wait(); } catch { } return; }
                                if (next.Value.Type == Pkt.Attention)
                                {
                                    pending = null;
                                    Cancel();
                                    try { work.Wait(); } catch { }
                                    w = new TokenWriter();
                                    w.Done(0xFD, Done.Attn, 0);
                                    break;
                                }
                            }
                            work.Wait();
                            break;
                        }
                    case Pkt.Attention: w.Done(0xFD, Done.Attn, 0); break;
                    default: SendError(w, new TsqlError($"Unsupported request type {type}.", 40000)); w.Done(0xFD, Done.Error, 0); break;
                }
                _io.Write(Pkt.Reply, w.ToArray());
            }
        }
        catch (AggregateException e) when (e.InnerException is IOException or SocketException) { }
        catch (IOException) { }
        catch (SocketException) { }
        catch (Exception e) { Console.Error.WriteLine($"[spid {Spid}] {e}"); }
        finally
        {
            try { Tx?.Rollback(); } catch { }
            Conn?.Dispose();
        }
    }

    public volatile bool Cancelled;

    void Cancel()
    {
        Cancelled = true;
        if (Trace) Console.Error.WriteLine($"[spid {Spid}] {DateTime.Now:HH:mm:ss.fff} cancel");
        try
        {   // the running statement is cancelled from another connection
            using var c = new NpgsqlConnection(new NpgsqlConnectionStringBuilder(_settings.Postgres) { Database = "postgres", Pooling = false }.ConnectionString);
            c.Open();
            using var cmd = new NpgsqlCommand("select pg_cancel_backend($1)", c);
            cmd.Parameters.Add(new NpgsqlParameter { Value = Conn.ProcessID });
            cmd.ExecuteNonQuery();
        }
        catch (Exception e) { Console.Error.WriteLine($"[spid {Spid}] cancel: {e.Message}"); }
    }

    void Reset(bool keepTransaction)
    {
        if (keepTransaction) return;
        if (Tx != null) { try { Tx.Rollback(); } catch { } Tx = null; }
        TranCount = 0;
        Savepoints.Clear();
    }

    static byte[] PreLoginReply()
    {
        // VERSION, ENCRYPTION (NOT_SUP), INSTOPT, THREADID, MARS, terminator
        var opts = new (byte Id, byte[] Data)[]
        {
            (0, new byte[] { 10, 50, 0x06, 0x40, 0, 0 }),
            (1, new byte[] { 2 }),
            (2, new byte[] { 0 }),
            (3, new byte[0]),
            (4, new byte[] { 0 }),
        };
        var m = new MemoryStream();
        int off = opts.Length * 5 + 1;
        foreach (var o in opts)
        {
            m.WriteByte(o.Id); m.WriteByte((byte)(off >> 8)); m.WriteByte((byte)off);
            m.WriteByte((byte)(o.Data.Length >> 8)); m.WriteByte((byte)o.Data.Length);
            off += o.Data.Length;
        }
        m.WriteByte(0xFF);
        foreach (var o in opts) m.Write(o.Data);
        return m.ToArray();
    }

    bool Login(byte[] data, TokenWriter w)
    {
        var r = new TdsReader(data);
        int packetSize = BitConverter.ToInt32(data, 8);
        string user = r.Login7Field(40), password = r.Login7Field(44, true), db = r.Login7Field(68);
        if (!_settings.Logins.TryGetValue(user, out var expected) || password != expected)
        {
            SendError(w, new TsqlError($"Login failed for user '{user}'.", 18456, 14));
            w.Done(0xFD, Done.Error, 0);
            return false;
        }
        if (string.IsNullOrEmpty(db)) db = "master";
        string pgdb = db.Equals("master", StringComparison.OrdinalIgnoreCase) ? "postgres" : db.ToLowerInvariant();
        try
        {
            Conn = new NpgsqlConnection(new NpgsqlConnectionStringBuilder(_settings.Postgres) { Database = pgdb, IncludeErrorDetail = true }.ConnectionString);
            Conn.Open();
            Catalog = Catalog.For(pgdb);
            Catalog.Refresh(Conn);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine($"login to {pgdb}: {e.Message}");
            SendError(w, new TsqlError($"Cannot open database \"{db}\" requested by the login. The login failed.", 4060, 11));
            w.Done(0xFD, Done.Error, 0);
            return false;
        }
        int size = Math.Clamp(packetSize <= 0 ? 4096 : packetSize, 512, 32767);
        w.EnvChange(1, db, "master");
        w.Message(false, 5701, 2, 0, $"Changed database context to '{db}'.", null, 1);
        w.EnvChange(2, "us_english", "");
        w.Message(false, 5703, 1, 0, "Changed language setting to us_english.", null, 1);
        w.EnvChangeBytes(7, TokenWriter.Collation, new byte[0]);
        w.LoginAck();
        w.EnvChange(4, size.ToString(), "4096");
        w.Done(0xFD, Done.Final, 0);
        _io.PacketSize = size;
        return true;
    }

    // ---- transactions ----

    public void EnsureTx()
    {
        if (Tx == null) { Tx = Conn.BeginTransaction(); Savepoints.Clear(); }
    }

    public void TranBegun(TokenWriter w)
    {
        _txDescriptor = BitConverter.GetBytes(Interlocked.Increment(ref _nextTx));
        w.EnvChangeBytes(8, _txDescriptor, new byte[0]);
    }

    public void EndTx(TokenWriter w, bool commit)
    {
        if (Tx != null)
        {
            if (commit) Tx.Commit(); else Tx.Rollback();
            Tx = null;
        }
        Savepoints.Clear();
        w?.EnvChangeBytes(commit ? (byte)9 : (byte)10, new byte[0], _txDescriptor);
        _txDescriptor = new byte[8];
    }

    void TransMgr(byte[] data, TokenWriter w)
    {
        var r = new TdsReader(data);
        r.SkipAllHeaders();
        int req = r.UShort();
        try
        {
            switch (req)
            {
                case 5: // begin
                    EnsureTx();
                    TranCount++;
                    TranBegun(w);
                    break;
                case 7: case 8: // commit, rollback
                    {
                        string name = r.End ? "" : r.BVarChar();
                        bool beginNew = !r.End && (r.Byte() & 1) != 0;
                        if (TranCount == 0 && Tx == null)
                            throw new TsqlError(req == 7 ? "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION." : "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.", req == 7 ? 3902 : 3903);
                        TranCount = 0;
                        EndTx(w, req == 7);
                        if (beginNew) { EnsureTx(); TranCount = 1; TranBegun(w); }
                        break;
                    }
                case 9: // save
                    {
                        string name = r.BVarChar().ToLowerInvariant();
                        EnsureTx(); Tx.Save(name); Savepoints.Add(name);
                        break;
                    }
                default:
                    throw new TsqlError($"Transaction manager request {req} is not supported.", 40000);
            }
            w.Done(0xFD, Done.Final, 0);
        }
        catch (TsqlError e) { SendError(w, e); w.Done(0xFD, Done.Error, 0); }
        catch (PostgresException e) { SendError(w, new TsqlError(e.MessageText, ErrorNumber(e.SqlState))); w.Done(0xFD, Done.Error, 0); }
    }

    // ---- batches ----

    public void SendError(TokenWriter w, TsqlError e)
    {
        if (Trace) Console.Error.WriteLine($"[spid {Spid}] error {e.Number}: {e.Message}");
        _jobError ??= e.Message;
        w.Message(true, e.Number, e.State, e.Class, e.Message, e.Proc, 1);
    }

    static readonly bool Trace = Environment.GetEnvironmentVariable("TDS_TRACE") != null;

    public static int ErrorNumber(string sqlState) => sqlState switch
    {
        "23505" => 2627,
        "23503" => 547,
        "23502" => 515,
        "42P01" => 208,
        "42703" => 207,
        "42883" => 4121,
        "22P02" or "22007" or "22008" => 245,
        "22003" => 8115,
        "22012" => 8134,
        "42601" => 102,
        "42P07" => 2714,
        "21000" => 512,
        "40P01" => 1205,
        _ => 50000,
    };

    static IEnumerable<string> SplitGo(string text)
    {
        var sb = new StringBuilder();
        // GO splits batches here on the server side. SQL Server never sees GO, since client tools
        // split on it, and it would reject GO in a batch as a syntax error.
        foreach (var line in text.Split('\n'))
        {
            var l = line.Trim();
            if (l.Equals("go", StringComparison.OrdinalIgnoreCase) || l.Equals("go;", StringComparison.OrdinalIgnoreCase))
            {
                if (sb.ToString().Trim().Length > 0) yield return sb.ToString();
                sb.Clear();
                continue;
            }
            sb.Append(line).Append('\n');
        }
        if (sb.ToString().Trim().Length > 0) yield return sb.ToString();
    }

    void Batch(byte[] data, TokenWriter w)
    {
        var r = new TdsReader(data);
        r.SkipAllHeaders();
        string text = Encoding.Unicode.GetString(data, r.Pos, data.Length - r.Pos);
        bool ok = true;
        foreach (var part in SplitGo(text))
            ok &= Run(w, it => it.RunText(part, false));
        w.Done(0xFD, ok ? Done.Final : Done.Error, 0);
    }

    /// <summary>Runs one batch: in a transaction of its own unless one is open; an error ends it.</summary>
    bool Run(TokenWriter w, Action<Interpreter> body)
    {
        var it = new Interpreter(this, w);
        try { Catalog.Refresh(Conn); }
        catch (PostgresException e) { SendError(w, new TsqlError(e.MessageText, ErrorNumber(e.SqlState))); return false; }
        bool held = Tx != null && TranCount > 0;
        if (held) { Tx.Save("batch"); }
        var tx = Tx;
        bool ok = true;
        try
        {
            body(it);
        }
        catch (TsqlError e)
        {
            ok = false;
            SendError(w, e);
            if (Tx != null)
            {
                if (held && Tx == tx && TranCount > 0) { try { Tx.Rollback("batch"); } catch { } }
                else
                {
                    bool explicitTx = TranCount > 0;
                    try { Tx.Rollback(); } catch { }
                    Tx = null;
                    TranCount = 0;
                    if (explicitTx) { w.EnvChangeBytes(10, new byte[0], _txDescriptor); _txDescriptor = new byte[8]; }
                }
            }
        }
        catch (ReturnSignal) { }
        catch (Exception e) when (e is not IOException)
        {   // a fault of this server or of the PostgreSQL connection: the batch ends with the message
            ok = false;
            Console.Error.WriteLine($"[spid {Spid}] {e}");
            SendError(w, new TsqlError(e.Message, 50000, 16));
            try { Tx?.Rollback(); } catch { }
            Tx = null; TranCount = 0;
        }
        if (Tx != null && TranCount == 0)
        {
            try { Tx.Commit(); }
            catch (PostgresException e) { ok = false; SendError(w, new TsqlError(e.MessageText, ErrorNumber(e.SqlState))); }
            Tx = null;
        }
        return ok;
    }

    void Rpc(byte[] data, TokenWriter w)
    {
        var r = new TdsReader(data);
        r.SkipAllHeaders();
        bool ok = true;
        while (!r.End)
        {
            int nameLen = r.UShort();
            string proc = null; int procId = 0;
            if (nameLen == 0xFFFF) procId = r.UShort(); else proc = r.Ucs2(nameLen);
            r.UShort(); // option flags
            var args = new List<(string Name, object Value, bool Default, bool Output, string Var)>();
            while (!r.End && r.Peek() != 0xFF && r.Peek() != 0x80)
            {
                string name = r.BVarChar();
                byte status = r.Byte();
                object value = r.TypedValue();
                args.Add((string.IsNullOrEmpty(name) ? null : name, value, (status & 2) != 0, (status & 1) != 0, null));
            }
            if (!r.End) r.Byte();
            bool thisOk = Run(w, it =>
            {
                // Only procedure id 10 (sp_executesql) is served by id here. SQL Server also
                // accepts the other special ids, such as those of sp_prepare and sp_execute.
                if (proc == null && procId != 10) throw new TsqlError($"Procedure id {procId} is not supported by this server.", 2812);
                if (proc == null || string.Equals(proc, "sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    it.Call("sp_executesql", args);
                    w.ReturnStatus(0);
                }
                else
                {
                    var toks = Lexer.Tokenize(proc);
                    it.Call(Translator.NameOf(toks, 0, out _), args);
                }
            });
            ok &= thisOk;
            w.Done(0xFE, thisOk ? Done.Final : Done.Error, 0);
        }
    }

    string _jobError;

    /// <summary>
    /// A SQL Server Agent job step with no client: EXEC of the procedure on the database, in a transaction
    /// of its own. Returns the first error, or null when it ran.
    /// </summary>
    public string Job(string database, string procedure)
    {
        try
        {
            using (Conn = new NpgsqlConnection(new NpgsqlConnectionStringBuilder(_settings.Postgres) { Database = database.ToLowerInvariant(), Pooling = false }.ConnectionString))
            {
                Conn.Open();
                Catalog = Catalog.For(database.ToLowerInvariant());
                return Run(new TokenWriter(), it => it.RunText("exec " + procedure, false)) ? null : _jobError;
            }
        }
        catch (Exception e) { return e.Message; }
    }

    /// <summary>CREATE DATABASE / DROP DATABASE, run from the server's own database.</summary>
    public void Database(string op, string name)
    {
        if (op == "drop") NpgsqlConnection.ClearAllPools(); // idle pooled connections of this server are no users
        using var c = new NpgsqlConnection(new NpgsqlConnectionStringBuilder(_settings.Postgres) { Database = "postgres" }.ConnectionString);
        c.Open();
        using var cmd = new NpgsqlCommand((op == "create" ? "create database " : "drop database ") + Lexer.QuoteIdent(name), c);
        try { cmd.ExecuteNonQuery(); Catalog.Forget(name.ToLowerInvariant()); }
        catch (PostgresException e) { throw new TsqlError(e.MessageText, e.SqlState switch { "42P04" => 1801, "3D000" => 3701, "55006" => 3702, _ => ErrorNumber(e.SqlState) }); }
    }
}
