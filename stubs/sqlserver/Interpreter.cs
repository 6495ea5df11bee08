// Stand-in for SQL Server (stubs/sqlserver): runs a T-SQL batch. Control flow (BEGIN/END, IF, WHILE,
// TRY/CATCH, transactions, DECLARE/SET, EXEC of procedures, RAISERROR) is carried out here; each query
// or DML statement is translated (Translator) and run on PostgreSQL with the variables written in as literals.
using System.Globalization;
using Npgsql;

namespace SqlServerStandIn;

public sealed class TsqlError : Exception
{
    public int Number; public byte Class; public byte State; public bool Engine; public string Proc;
    public TsqlError(string message, int number = 50000, byte cls = 16, byte state = 1, bool engine = true) : base(message)
    { Number = number; Class = cls; State = state; Engine = engine; }
}

sealed class ReturnSignal : Exception { public int Value; public ReturnSignal(int v) { Value = v; } }
sealed class BreakSignal : Exception { }
sealed class ContinueSignal : Exception { }

abstract class Stmt { }
sealed class SqlStmt : Stmt { public List<Token> T; }
sealed class BlockStmt : Stmt { public List<Stmt> Body; }
sealed class IfStmt : Stmt { public List<Token> Cond; public Stmt Then, Else; }
sealed class WhileStmt : Stmt { public List<Token> Cond; public Stmt Body; }
sealed class TryStmt : Stmt { public List<Stmt> Try, Catch; }
sealed class TranStmt : Stmt { public string Op; public string Name; }

static class Parser
{
    static readonly HashSet<string> Starts = new(StringComparer.OrdinalIgnoreCase)
    {
        "select", "insert", "update", "delete", "declare", "set", "if", "else", "while", "begin", "end", "exec", "execute",
        "commit", "rollback", "raiserror", "print", "return", "create", "alter", "drop", "truncate", "use", "break",
        "continue", "throw", "save", "grant",
    };

    public static List<Stmt> Parse(List<Token> t)
    {
        int p = 0;
        var list = new List<Stmt>();
        while (p < t.Count) { var s = One(t, ref p); if (s != null) list.Add(s); }
        return list;
    }

    static List<Stmt> Until(List<Token> t, ref int p, string second)
    {
        var list = new List<Stmt>();
        while (p < t.Count)
        {
            if (t[p].IsWord("end") && (second == null || (p + 1 < t.Count && t[p + 1].IsWord(second))))
            {
                p += second == null ? 1 : 2;
                return list;
            }
            var s = One(t, ref p);
            if (s != null) list.Add(s);
        }
        throw new TsqlError("Incorrect syntax near the end of the batch: END" + (second != null ? " " + second.ToUpperInvariant() : "") + " is missing.", 102);
    }

    static Stmt One(List<Token> t, ref int p)
    {
        var w = t[p];
        if (w.Kind == TK.Semi) { p++; return null; }
        string n1 = p + 1 < t.Count ? t[p + 1].Lower : "";
        if (w.IsWord("begin"))
        {
            if (n1 == "try")
            {
                p += 2;
                var tr = Until(t, ref p, "try");
                while (p < t.Count && t[p].Kind == TK.Semi) p++;
                if (!(p + 1 < t.Count && t[p].IsWord("begin") && t[p + 1].IsWord("catch")))
                    throw new TsqlError("Incorrect syntax: END TRY must be followed by BEGIN CATCH.", 102);
                p += 2;
                return new TryStmt { Try = tr, Catch = Until(t, ref p, "catch") };
            }
            if (n1 is "tran" or "transaction" or "distributed")
            {
                p += n1 == "distributed" ? 3 : 2;
                return new TranStmt { Op = "begin", Name = TranName(t, ref p) };
            }
            p++;
            return new BlockStmt { Body = Until(t, ref p, null) };
        }
        if (w.IsWord("if") || w.IsWord("while"))
        {
            int e = End(t, p, "if");
            var cond = t.GetRange(p + 1, e - p - 1);
            p = e;
            if (p >= t.Count) throw new TsqlError("Incorrect syntax near the end of the batch.", 102);
            var then = One(t, ref p);
            if (w.IsWord("while")) return new WhileStmt { Cond = cond, Body = then };
            while (p < t.Count && t[p].Kind == TK.Semi) p++;
            Stmt els = null;
            if (p < t.Count && t[p].IsWord("else")) { p++; els = One(t, ref p); }
            return new IfStmt { Cond = cond, Then = then, Else = els };
        }
        if (w.IsWord("commit", "rollback", "save"))
        {
            p++;
            if (p < t.Count && t[p].IsWord("tran", "transaction", "work")) p++;
            return new TranStmt { Op = w.Lower, Name = TranName(t, ref p) };
        }
        if (w.IsWord("create", "alter") && p + 1 < t.Count && t[p + 1].IsWord("proc", "procedure", "function", "trigger", "view"))
        {
            var all = t.GetRange(p, t.Count - p);
            p = t.Count;
            return new SqlStmt { T = all };
        }
        int end = End(t, p, w.Lower);
        var s = new SqlStmt { T = t.GetRange(p, end - p) };
        p = end;
        return s;
    }

    static string TranName(List<Token> t, ref int p)
    {
        if (p < t.Count && (t[p].Kind is TK.QIdent or TK.Var || (t[p].Kind == TK.Word && !Starts.Contains(t[p].Text))))
            return t[p++].Text;
        return null;
    }

    /// <summary>Where the statement starting at <paramref name="p"/> ends (T-SQL needs no semicolons).</summary>
    static int End(List<Token> t, int p, string kind)
    {
        int depth = t[p].Kind == TK.LParen ? 1 : 0, caseDepth = 0;
        bool sawSet = false, sawSelect = false;
        for (int j = p + 1; j < t.Count; j++)
        {
            var tk = t[j];
            if (tk.Kind == TK.LParen) { depth++; continue; }
            if (tk.Kind == TK.RParen) { depth--; continue; }
            if (depth > 0) continue;
            if (tk.Kind == TK.Semi) return j;
            if (tk.Kind != TK.Word) continue;
            string w = tk.Lower;
            if (w == "case") { caseDepth++; continue; }
            if (w == "end" && caseDepth > 0) { caseDepth--; continue; }
            if (caseDepth > 0 || !Starts.Contains(w)) continue;
            var prev = t[j - 1];
            if (kind == "with" && !sawSelect && w is "select" or "insert" or "update" or "delete") { sawSelect = true; continue; }
            switch (w)
            {
                case "select":
                    if (prev.IsWord("union", "all", "except", "intersect")) continue;
                    if (kind == "insert" && !sawSelect) { sawSelect = true; continue; }
                    return j;
                case "set":
                    if (kind == "update" && !sawSet) { sawSet = true; continue; }
                    if (prev.IsWord("delete", "update")) continue;
                    return j;
                case "delete" or "update":
                    if (prev.IsWord("on")) continue;
                    return j;
                case "if":
                    if (kind == "drop") continue;
                    return j;
                case "exec" or "execute":
                    if (kind == "insert" && !sawSelect) { sawSelect = true; continue; }
                    return j;
                default:
                    return j;
            }
        }
        return t.Count;
    }
}

public sealed class Interpreter
{
    readonly Session _s;
    readonly TokenWriter _w;
    Dictionary<string, object> _vars = new(StringComparer.OrdinalIgnoreCase);
    Dictionary<string, List<Token>> _types = new(StringComparer.OrdinalIgnoreCase);
    int _procDepth;
    int _tryDepth;
    TsqlError _caught;
    public long RowCount;
    public int LastError;

    public Interpreter(Session s, TokenWriter w) { _s = s; _w = w; }

    public void SetVar(string name, object value) { _vars[name] = value; }

    Catalog Cat => _s.Catalog;

    public void RunText(string text, bool inProc)
    {
        if (inProc) _procDepth++;
        try
        {
            var stmts = Parser.Parse(Lexer.Tokenize(text));
            // A batch whose first statement names a procedure runs it, as EXEC would (SQL Server's rule)
            if (stmts.Count > 0 && stmts[0] is SqlStmt first && first.T[0].IsIdent && Cat.GetRoutine(Translator.NameOf(first.T, 0, out _))?.Kind == "P")
                first.T.Insert(0, new Token(TK.Word, "exec"));
            foreach (var st in stmts) Exec(st);
        }
        finally { if (inProc) _procDepth--; }
    }

    byte DoneToken => _procDepth > 0 ? (byte)0xFF : (byte)0xFD;

    void Exec(Stmt st)
    {
        if (_s.Cancelled) throw new TsqlError("Operation cancelled by user.", 3617, 11);
        switch (st)
        {
            case BlockStmt b: foreach (var x in b.Body) Exec(x); break;
            case IfStmt i:
                if (Condition(i.Cond)) Exec(i.Then);
                else if (i.Else != null) Exec(i.Else);
                break;
            case WhileStmt wl:
                while (Condition(wl.Cond))
                {
                    try { Exec(wl.Body); }
                    catch (BreakSignal) { break; }
                    catch (ContinueSignal) { }
                }
                break;
            case TryStmt tr:
                {
                    TsqlError err = null;
                    _tryDepth++;
                    try { foreach (var x in tr.Try) Exec(x); }
                    catch (TsqlError e) { err = e; }
                    finally { _tryDepth--; }
                    if (err != null)
                    {
                        var prev = _caught;
                        _caught = err;
                        try { foreach (var x in tr.Catch) Exec(x); }
                        finally { _caught = prev; }
                    }
                    break;
                }
            case TranStmt t: Tran(t); break;
            case SqlStmt q: Statement(q.T); break;
        }
    }

    void Tran(TranStmt t)
    {
        switch (t.Op)
        {
            case "begin":
                _s.EnsureTx();
                if (_s.TranCount++ == 0) _s.TranBegun(_w);
                break;
            case "commit":
                if (_s.TranCount == 0) throw new TsqlError("The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.", 3902);
                if (--_s.TranCount == 0) _s.EndTx(_w, true);
                break;
            case "rollback":
                if (t.Name != null && _s.Tx != null && _s.TranCount > 0 && _s.Savepoints.Contains(t.Name.ToLowerInvariant()))
                {
                    _s.Tx.Rollback(t.Name.ToLowerInvariant());
                    break;
                }
                if (_s.TranCount == 0) throw new TsqlError("The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.", 3903);
                _s.TranCount = 0;
                _s.EndTx(_w, false);
                break;
            case "save":
                _s.EnsureTx();
                _s.Tx.Save(t.Name.ToLowerInvariant());
                _s.Savepoints.Add(t.Name.ToLowerInvariant());
                break;
        }
    }

    // ---- values ----

    public static string Literal(object v) => v switch
    {
        null or DBNull => "NULL",
        string s => Lexer.QuoteString(s),
        Guid g => "'" + g + "'",
        bool b => b ? "true" : "false",
        DateTime d => "timestamp '" + d.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture).TrimEnd('.') + "'",
        DateTimeOffset o => "timestamptz '" + o.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFFzzz", CultureInfo.InvariantCulture) + "'",
        TimeSpan ts => "'" + ts.ToString("c", CultureInfo.InvariantCulture) + "'",
        byte[] b => "'\\x" + Convert.ToHexString(b) + "'::bytea",
        double d => "(" + d.ToString("R", CultureInfo.InvariantCulture) + "::double precision)",
        float f => "(" + f.ToString("R", CultureInfo.InvariantCulture) + "::real)",
        IFormattable f => "(" + f.ToString(null, CultureInfo.InvariantCulture) + ")",
        _ => Lexer.QuoteString(v.ToString()),
    };

    /// <summary>
    /// ERROR_LINE() always gives 1 in this stub, while SQL Server gives the line of the batch or
    /// procedure where the error was raised.
    /// </summary>
    object ErrorFunction(string name) => _caught == null ? null : name switch
    {
        "error_message" => _caught.Message,
        "error_number" => _caught.Number,
        "error_severity" => (int)_caught.Class,
        "error_state" => (int)_caught.State,
        "error_line" => 1,
        "error_procedure" => _caught.Proc,
        _ => null,
    };

    /// <summary>Variables and @@functions written in as literals.</summary>
    List<Token> Substitute(List<Token> t)
    {
        var r = new List<Token>(t.Count);
        for (int i = 0; i < t.Count; i++)
        {
            var x = t[i];
            if (x.Kind == TK.Var)
            {
                object v;
                if (x.Text.StartsWith("@@"))
                    v = x.Lower switch
                    {
                        "@@rowcount" => (object)(int)RowCount,
                        "@@trancount" => _s.TranCount,
                        "@@error" => LastError,
                        "@@spid" => _s.Spid,
                        "@@version" => "Microsoft SQL Server 2008 R2 (stand-in on PostgreSQL)",
                        "@@servername" => "ralmelio-sqlserver",
                        "@@language" => "us_english",
                        _ => null,
                    };
                else if (!_vars.TryGetValue(x.Text, out v))
                    throw new TsqlError($"Must declare the scalar variable \"{x.Text}\".", 137);
                r.Add(Lexer.Raw(Literal(v), x.Space));
                continue;
            }
            if (x.Kind == TK.Word && x.Lower.StartsWith("error_") && i + 2 < t.Count && t[i + 1].Kind == TK.LParen && t[i + 2].Kind == TK.RParen)
            {
                r.Add(Lexer.Raw(Literal(ErrorFunction(x.Lower)), x.Space));
                i += 2; continue;
            }
            r.Add(x);
        }
        return r;
    }

    /// <summary>The value of a T-SQL expression, computed by PostgreSQL.</summary>
    object Eval(List<Token> expr, List<Token> type = null)
    {
        if (expr.Count == 1)
        {
            var x = expr[0];
            if (x.Kind == TK.Str && type == null) return x.Text;
            if (x.Kind == TK.Var && !x.Text.StartsWith("@@") && type == null)
            {
                if (_vars.TryGetValue(x.Text, out var v)) return v;
                throw new TsqlError($"Must declare the scalar variable \"{x.Text}\".", 137);
            }
            if (x.IsWord("null")) return null;
        }
        var q = new List<Token> { new Token(TK.Word, "select") };
        if (type != null) { q.Add(Lexer.Raw("cast(")); }
        q.Add(new Token(TK.LParen, "("));
        q.AddRange(expr);
        q.Add(new Token(TK.RParen, ")"));
        if (type != null) q.Add(Lexer.Raw("as " + Translator.MapType(type, false) + ")"));
        object result = null;
        long rowCount = RowCount;
        Query(q, rows => { if (rows.Count > 0) result = rows[0][0]; }, send: false);
        RowCount = rowCount;
        return result is DBNull ? null : result;
    }

    bool Condition(List<Token> cond)
    {
        var q = new List<Token> { Lexer.Raw("case when") };
        q.AddRange(cond);
        q.Add(Lexer.Raw("then 1 else 0 end"));
        var v = Eval(q);
        return v != null && Convert.ToInt32(v) == 1;
    }

    // ---- statements ----

    void Statement(List<Token> t)
    {
        if (t.Count == 0) return;
        string w = t[0].Lower;
        switch (w)
        {
            case "declare": Declare(t); return;
            case "set": Set(t); return;
            case "exec" or "execute": ExecStatement(t); return;
            case "raiserror": Raiserror(t); return;
            case "throw":
                {
                    if (t.Count == 1) throw _caught ?? new TsqlError("THROW without parameters must be in a CATCH block.", 10704);
                    var a = Lexer.SplitCommas(t, 1, t.Count);
                    throw new TsqlError(Convert.ToString(Eval(a[1]), CultureInfo.InvariantCulture), Convert.ToInt32(Eval(a[0])), 16,
                        (byte)Convert.ToInt32(Eval(a[2])), false);
                }
            case "print":
                {
                    var v = Eval(t.Skip(1).ToList());
                    _w.Message(false, 0, 1, 0, Convert.ToString(v, CultureInfo.InvariantCulture), null, 1);
                    return;
                }
            case "return":
                throw new ReturnSignal(t.Count > 1 ? Convert.ToInt32(Eval(t.Skip(1).ToList())) : 0);
            case "break": throw new BreakSignal();
            case "continue": throw new ContinueSignal();
            // USE and GRANT do nothing in this stub, while SQL Server switches the database or
            // grants the permission.
            case "use" or "grant": return;
            case "select":
                if (t.Count > 2 && t[1].Kind == TK.Var && t[2].IsOp("=")) { SelectAssign(t); return; }
                break;
            case "create" or "alter" when t.Count > 1 && t[1].IsWord("proc", "procedure", "function"):
                {
                    var r = Routine.Parse(t);
                    _s.EnsureTx();
                    Cat.SaveRoutine(_s.Conn, _s.Tx, r, Routine.Source(t), w == "alter");
                    Cat.RecordNames(_s.Conn, _s.Tx, t);
                    _w.Done(DoneToken, Done.More, 0);
                    return;
                }
            case "create" or "drop" when t.Count > 2 && t[1].IsWord("database"):
                _s.Database(w, Translator.NameOf(t, 2, out _));
                _w.Done(DoneToken, Done.More, 0);
                return;
            case "drop" when t.Count > 2 && t[1].IsWord("proc", "procedure", "function"):
                {
                    int i = 2;
                    bool ifExists = t[i].IsWord("if") && t[i + 1].IsWord("exists");
                    if (ifExists) i += 2;
                    var name = Translator.NameOf(t, i, out _);
                    if (Cat.GetRoutine(name) == null)
                    {
                        if (ifExists) return;
                        throw new TsqlError($"Cannot drop the procedure '{name}', because it does not exist or you do not have permission.", 3701);
                    }
                    _s.EnsureTx();
                    Cat.DropRoutine(_s.Conn, _s.Tx, name);
                    _w.Done(DoneToken, Done.More, 0);
                    return;
                }
        }
        bool ddl = w is "create" or "alter";
        if (ddl) { _s.EnsureTx(); Cat.RecordNames(_s.Conn, _s.Tx, t); }
        Query(t, null, send: true);
    }

    void Declare(List<Token> t)
    {
        foreach (var d in Lexer.SplitCommas(t, 1, t.Count))
        {
            if (d.Count == 0) continue;
            string name = d[0].Text;
            int k = 1;
            if (k < d.Count && d[k].IsWord("as")) k++;
            int eq = d.FindIndex(x => x.IsOp("="));
            var type = d.GetRange(k, (eq > 0 ? eq : d.Count) - k);
            if (type.Count > 0 && type[0].IsWord("table", "cursor"))
                throw new TsqlError("Table variables and cursors are not supported by this server.", 40000);
            _types[name] = type;
            _vars[name] = eq > 0 ? Eval(d.Skip(eq + 1).ToList(), type) : null;
        }
    }

    void Set(List<Token> t)
    {
        // SET options such as NOCOUNT have no effect in this stub, while SQL Server honours them.
        // With NOCOUNT ON, SQL Server leaves row counts out of its done messages, but this stub
        // still sends them.
        if (t.Count < 2 || t[1].Kind != TK.Var) return; // SET NOCOUNT ON and other options
        string name = t[1].Text;
        if (!_vars.ContainsKey(name)) throw new TsqlError($"Must declare the scalar variable \"{name}\".", 137);
        var op = t[2];
        var expr = t.Skip(3).ToList();
        if (op.Text is "+=" or "-=" or "*=" or "/=")
        {
            var e = new List<Token> { t[1], new Token(TK.Op, op.Text.Substring(0, 1)), new Token(TK.LParen, "(") };
            e.AddRange(expr);
            e.Add(new Token(TK.RParen, ")"));
            expr = e;
        }
        _types.TryGetValue(name, out var type);
        _vars[name] = Eval(expr, type is { Count: > 0 } ? type : null);
        RowCount = 1;
    }

    void SelectAssign(List<Token> t)
    {
        var q = new List<Token> { t[0] };
        int end = t.Count, depth = 0;
        for (int j = 1; j < t.Count; j++)
        {
            if (t[j].Kind == TK.LParen) depth++;
            else if (t[j].Kind == TK.RParen) depth--;
            else if (depth == 0 && t[j].IsWord("from", "where", "group", "order", "having", "union")) { end = j; break; }
        }
        var names = new List<string>();
        var items = Lexer.SplitCommas(t, 1, end);
        for (int k = 0; k < items.Count; k++)
        {
            var it = items[k];
            if (k > 0) q.Add(new Token(TK.Comma, ","));
            names.Add(it[0].Text);
            q.Add(new Token(TK.LParen, "("));
            q.AddRange(it.Skip(2));
            q.Add(new Token(TK.RParen, ")"));
            q.Add(new Token(TK.Word, "as"));
            q.Add(new Token(TK.QIdent, "c" + k));
        }
        q.AddRange(t.Skip(end));
        Query(q, rows =>
        {
            if (rows.Count == 0) return;
            var last = rows[^1];
            for (int k = 0; k < names.Count; k++) _vars[names[k]] = last[k] is DBNull ? null : last[k];
        }, send: false);
    }

    void Raiserror(List<Token> t)
    {
        int open = 1;
        if (t[open].Kind != TK.LParen) throw new TsqlError("Incorrect syntax near 'RAISERROR'.", 102);
        int close = Lexer.Close(t, open);
        var a = Lexer.SplitCommas(t, open + 1, close);
        var msgv = Eval(a[0]);
        int sev = a.Count > 1 ? Convert.ToInt32(Eval(a[1])) : 16;
        int state = a.Count > 2 ? Convert.ToInt32(Eval(a[2])) : 1;
        string msg;
        int number = 50000;
        if (msgv is int or long or short) { number = Convert.ToInt32(msgv); msg = "Error " + number + " raised."; }
        else msg = Convert.ToString(msgv, CultureInfo.InvariantCulture) ?? "";
        var args = a.Skip(3).Select(x => Eval(x)).ToList();
        msg = Printf(msg, args);
        if (sev <= 10) { _w.Message(false, number, (byte)state, (byte)sev, msg, null, 1); return; }
        var err = new TsqlError(msg, number, (byte)Math.Min(sev, 25), (byte)state, false);
        if (_tryDepth > 0) throw err;
        _s.SendError(_w, err);
        LastError = number;
    }

    static string Printf(string fmt, List<object> args)
    {
        var sb = new System.Text.StringBuilder();
        int ai = 0;
        for (int i = 0; i < fmt.Length; i++)
        {
            if (fmt[i] != '%' || i + 1 >= fmt.Length) { sb.Append(fmt[i]); continue; }
            if (fmt[i + 1] == '%') { sb.Append('%'); i++; continue; }
            int j = i + 1;
            while (j < fmt.Length && "-+ #0123456789.lhI".IndexOf(fmt[j]) >= 0) j++;
            if (j < fmt.Length && "sdiuoxX".IndexOf(fmt[j]) >= 0)
            {
                sb.Append(ai < args.Count ? Convert.ToString(args[ai++], CultureInfo.InvariantCulture) ?? "(null)" : "(null)");
                i = j;
            }
            else sb.Append(fmt[i]);
        }
        return sb.ToString();
    }

    // ---- exec ----

    void ExecStatement(List<Token> t)
    {
        int i = 1;
        string retVar = null;
        if (i + 1 < t.Count && t[i].Kind == TK.Var && t[i + 1].IsOp("=")) { retVar = t[i].Text; i += 2; }
        if (t[i].Kind == TK.LParen)
        {   // exec ('dynamic sql')
            var text = Convert.ToString(Eval(t.GetRange(i + 1, Lexer.Close(t, i) - i - 1)), CultureInfo.InvariantCulture);
            var saved = _vars; var savedTypes = _types;
            _vars = new(StringComparer.OrdinalIgnoreCase); _types = new(StringComparer.OrdinalIgnoreCase);
            try { RunText(text, false); } finally { _vars = saved; _types = savedTypes; }
            return;
        }
        string name = t[i].Kind == TK.Var ? Convert.ToString(_vars.GetValueOrDefault(t[i].Text)) : Translator.NameOf(t, i, out _);
        Translator.NameOf(t, i, out int next);
        var args = new List<(string Name, object Value, bool Default, bool Output, string Var)>();
        if (next < t.Count)
            foreach (var a in Lexer.SplitCommas(t, next, t.Count))
            {
                if (a.Count == 0) continue;
                var x = a;
                bool output = false;
                if (x[^1].IsWord("output", "out")) { output = true; x = x.Take(x.Count - 1).ToList(); }
                string pname = null;
                if (x.Count > 2 && x[0].Kind == TK.Var && x[1].IsOp("=")) { pname = x[0].Text; x = x.Skip(2).ToList(); }
                bool def = x.Count == 1 && x[0].IsWord("default");
                string v = output && x.Count == 1 && x[0].Kind == TK.Var ? x[0].Text : null;
                args.Add((pname, def ? null : ArgValue(x), def, output, v));
            }
        int status = Call(name, args);
        if (retVar != null) _vars[retVar] = status;
    }

    object ArgValue(List<Token> x)
    {
        if (x.Count == 1 && x[0].Kind == TK.Num)
        {
            var s = x[0].Text;
            if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var iv)) return iv;
            if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var lv)) return lv;
            if (decimal.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var dv)) return dv;
        }
        if (x.Count == 1 && x[0].Kind == TK.Word && !x[0].IsWord("null")) return x[0].Text; // exec p abc: a bare word is a string
        return Eval(x);
    }

    /// <summary>Runs a procedure with arguments; returns its RETURN value.</summary>
    public int Call(string name, List<(string Name, object Value, bool Default, bool Output, string Var)> args)
    {
        string lname = name.ToLowerInvariant();
        object Arg(int pos, string pname) =>
            args.FirstOrDefault(a => a.Name != null && string.Equals(a.Name, pname, StringComparison.OrdinalIgnoreCase)).Value
            ?? (pos < args.Count && args[pos].Name == null ? args[pos].Value : null);
        switch (lname)
        {
            case "sp_addextendedproperty" or "sp_updateextendedproperty" or "sp_dropextendedproperty":
                {
                    var pn = Convert.ToString(Arg(0, "@name"), CultureInfo.InvariantCulture);
                    var pv = lname == "sp_dropextendedproperty" ? null : Arg(1, "@value");
                    var l0 = Arg(lname == "sp_dropextendedproperty" ? 1 : 2, "@level0type");
                    int cls = l0 == null ? 0 : 1;
                    _s.EnsureTx();
                    bool exists;
                    // Properties are matched on class and name alone in this stub, and the level
                    // names are never read. In SQL Server, a property belongs to the object or
                    // column given by the level types and names.
                    using (var c = new NpgsqlCommand("select count(*) from sys.extended_properties where class = $1 and name = $2", _s.Conn, _s.Tx))
                    {
                        c.Parameters.Add(new NpgsqlParameter { Value = cls }); c.Parameters.Add(new NpgsqlParameter { Value = pn });
                        exists = Convert.ToInt64(c.ExecuteScalar()) > 0;
                    }
                    if (lname == "sp_addextendedproperty" && exists)
                        throw new TsqlError($"Property cannot be added. Property '{pn}' already exists for 'database'.", 15233);
                    if (lname != "sp_addextendedproperty" && !exists)
                        throw new TsqlError($"Property cannot be updated or deleted. Property '{pn}' does not exist for 'database'.", 15217);
                    string sql = lname switch
                    {
                        "sp_addextendedproperty" => "insert into sys.extended_properties(class, class_desc, name, value) values ($1, case when $1 = 0 then 'DATABASE' else 'OBJECT_OR_COLUMN' end, $2, $3)",
                        "sp_updateextendedproperty" => "update sys.extended_properties set value = $3 where class = $1 and name = $2",
                        _ => "delete from sys.extended_properties where class = $1 and name = $2 and $3::text is null",
                    };
                    using (var c = new NpgsqlCommand(sql, _s.Conn, _s.Tx))
                    {
                        c.Parameters.Add(new NpgsqlParameter { Value = cls }); c.Parameters.Add(new NpgsqlParameter { Value = pn });
                        c.Parameters.Add(new NpgsqlParameter { Value = pv == null ? DBNull.Value : Convert.ToString(pv, CultureInfo.InvariantCulture), NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Text });
                        c.ExecuteNonQuery();
                    }
                    return 0;
                }
            case "sp_executesql":
                {
                    var sql = Convert.ToString(Arg(0, "@stmt"), CultureInfo.InvariantCulture);
                    var saved = _vars; var savedTypes = _types;
                    _vars = new(StringComparer.OrdinalIgnoreCase); _types = new(StringComparer.OrdinalIgnoreCase);
                    foreach (var a in args.Skip(2).Where(a => a.Name != null)) _vars[a.Name] = a.Value;
                    // OUTPUT parameters are not copied back to the caller in this stub, while SQL
                    // Server's sp_executesql returns them.
                    try { RunText(sql, true); } finally { _vars = saved; _types = savedTypes; }
                    return 0;
                }
        }
        var r = Cat.GetRoutine(name);
        if (r == null || r.Kind != "P") throw new TsqlError($"Could not find stored procedure '{name}'.", 2812);
        var vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        var types = new Dictionary<string, List<Token>>(StringComparer.OrdinalIgnoreCase);
        for (int k = 0; k < r.Params.Count; k++)
        {
            var p = r.Params[k];
            int ai = args.FindIndex(a => a.Name != null && string.Equals(a.Name, p.Name, StringComparison.OrdinalIgnoreCase));
            if (ai < 0 && k < args.Count && args[k].Name == null) ai = k;
            object v;
            if (ai >= 0 && !args[ai].Default) v = args[ai].Value;
            else if (p.Default != null) v = Eval(p.Default);
            else throw new TsqlError($"Procedure or function '{r.Name}' expects parameter '{p.Name}', which was not supplied.", 201);
            vars[p.Name] = v == null ? null : Eval(new List<Token> { Lexer.Raw(Literal(v)) }, p.Type);
            types[p.Name] = p.Type;
        }
        var savedVars = _vars; var savedT = _types;
        _vars = vars; _types = types;
        int status = 0;
        try { RunText(r.Body, true); }
        catch (ReturnSignal ret) { status = ret.Value; }
        catch (TsqlError e) { e.Proc ??= r.Name; throw; }
        finally { _vars = savedVars; _types = savedT; }
        foreach (var a in args.Where(a => a.Output && a.Var != null))
        {
            var p = r.Params.FirstOrDefault(x => string.Equals(x.Name, a.Name, StringComparison.OrdinalIgnoreCase)) ?? (args.IndexOf(a) < r.Params.Count ? r.Params[args.IndexOf(a)] : null);
            if (p != null && _vars.ContainsKey(a.Var)) _vars[a.Var] = vars[p.Name];
        }
        _w.ReturnStatus(status);
        return status;
    }

    // ---- running on PostgreSQL ----

    /// <summary>Translates and runs a query/DML statement; sends its rows (send) or hands them to <paramref name="rows"/>.</summary>
    void Query(List<Token> t, Action<List<object[]>> rows, bool send)
    {
        var sub = Substitute(t);
        var tr = new Translator(Cat);
        var pg = tr.Translate(sub);
        var queryNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var x in sub) if (x.IsIdent && !x.Raw) queryNames.TryAdd(x.Text, x.Text);
        string first = t[0].Lower;
        bool dml = first is "insert" or "update" or "delete" or "select" or "truncate" or "merge";
        int curCmd = first switch { "select" => 0xC1, "insert" => 0xC3, "delete" => 0xC4, "update" => 0xC5, _ => 0 };
        foreach (var sql in pg)
        {
            _s.EnsureTx();
            bool sp = _tryDepth > 0;
            if (sp) _s.Tx.Save("stmt");
            try
            {
                using var cmd = new NpgsqlCommand(sql, _s.Conn, _s.Tx) { CommandTimeout = 0 };
                if (_s.Cancelled) throw new TsqlError("Operation cancelled by user.", 3617, 11);
                using var reader = cmd.ExecuteReader();
                if (reader.FieldCount > 0)
                {
                    var data = new List<object[]>();
                    while (reader.Read())
                    {
                        var vals = new object[reader.FieldCount];
                        for (int k = 0; k < vals.Length; k++)
                        {
                            try { vals[k] = reader.GetValue(k); }
                            catch (InvalidCastException) { vals[k] = reader.GetFieldValue<string>(k); }
                        }
                        data.Add(vals);
                    }
                    var types = new Type[reader.FieldCount];
                    var names = new string[reader.FieldCount];
                    for (int k = 0; k < types.Length; k++)
                    {
                        try { types[k] = reader.GetFieldType(k); } catch { types[k] = typeof(string); }
                        names[k] = reader.GetName(k);
                    }
                    reader.Close();
                    RowCount = data.Count;
                    if (send)
                    {
                        var cols = new List<Column>();
                        for (int k = 0; k < types.Length; k++)
                            cols.Add(Column.For(Cat.Display(names[k], tr.Aliases, queryNames), types[k], data.Select(d => d[k])));
                        _w.ColMetadata(cols);
                        foreach (var d in data) _w.Row(cols, d);
                        _w.Done(DoneToken, Done.More | Done.Count, data.Count, 0xC1);
                    }
                    rows?.Invoke(data);
                }
                else
                {
                    reader.Close();
                    RowCount = Math.Max(0, reader.RecordsAffected);
                    if (send) _w.Done(DoneToken, (ushort)(Done.More | (dml ? Done.Count : 0)), RowCount, curCmd);
                }
                if (sp) _s.Tx.Release("stmt");
            }
            catch (PostgresException pe)
            {
                if (sp) _s.Tx.Rollback("stmt");
                LastError = Session.ErrorNumber(pe.SqlState);
                throw new TsqlError(pe.MessageText + (pe.Detail != null ? " " + pe.Detail : ""), LastError)
                {
                    Class = pe.SqlState.StartsWith("42") ? (byte)15 : (byte)16,
                };
            }
        }
    }
}
