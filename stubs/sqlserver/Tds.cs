// Stand-in for SQL Server (stubs/sqlserver): TDS 7.4 packets, the tokens the server sends, and the typed
// values a client sends in RPC requests (what System.Data.SqlClient under Mono reads and writes).
using System.Buffers.Binary;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

public static class Pkt
{
    public const byte SqlBatch = 1, Rpc = 3, Reply = 4, Attention = 6, TransMgr = 14, Login7 = 16, PreLogin = 18;
}

public sealed class TdsStream
{
    readonly Stream _s;
    public int PacketSize = 4096;
    public TdsStream(Stream s) { _s = s; }

    bool ReadExact(byte[] buf, int count)
    {
        int off = 0;
        while (off < count)
        {
            int n = _s.Read(buf, off, count - off);
            if (n <= 0) return false;
            off += n;
        }
        return true;
    }

    /// <summary>A whole message (all its packets), or null when the client has gone.</summary>
    public (byte Type, byte Status, byte[] Data)? Read()
    {
        var data = new MemoryStream();
        var head = new byte[8];
        byte type = 0, status = 0;
        bool first = true;
        while (true)
        {
            if (!ReadExact(head, 8)) return null;
            int len = BinaryPrimitives.ReadUInt16BigEndian(head.AsSpan(2));
            var body = new byte[len - 8];
            if (!ReadExact(body, body.Length)) return null;
            if (first) { type = head[0]; status = head[1]; first = false; }
            data.Write(body);
            if ((head[1] & 1) != 0) break;
        }
        return (type, status, data.ToArray());
    }

    public void Write(byte type, byte[] data)
    {
        int max = PacketSize - 8, off = 0;
        byte id = 1;
        do
        {
            int n = Math.Min(max, data.Length - off);
            var p = new byte[n + 8];
            p[0] = type;
            p[1] = (byte)(off + n >= data.Length ? 1 : 0);
            BinaryPrimitives.WriteUInt16BigEndian(p.AsSpan(2), (ushort)(n + 8));
            p[6] = id++;
            Buffer.BlockCopy(data, off, p, 8, n);
            _s.Write(p, 0, p.Length);
            off += n;
        } while (off < data.Length);
        _s.Flush();
    }
}

public static class Done
{
    public const ushort Final = 0, More = 1, Error = 2, InXact = 4, Count = 0x10, Attn = 0x20;
}

/// <summary>Writes response tokens.</summary>
public sealed class TokenWriter
{
    readonly MemoryStream _m = new();
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    public byte[] ToArray() => _m.ToArray();
    public int Length => (int)_m.Length;
    public void Byte(byte b) => _m.WriteByte(b);
    public void Bytes(byte[] b) => _m.Write(b, 0, b.Length);
    public void UShort(int v) { Span<byte> b = stackalloc byte[2]; BinaryPrimitives.WriteUInt16LittleEndian(b, (ushort)v); _m.Write(b); }
    public void Int(int v) { Span<byte> b = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(b, v); _m.Write(b); }
    public void UInt(uint v) { Span<byte> b = stackalloc byte[4]; BinaryPrimitives.WriteUInt32LittleEndian(b, v); _m.Write(b); }
    public void Long(long v) { Span<byte> b = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(b, v); _m.Write(b); }
    public void BVarChar(string s) { s ??= ""; Byte((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void USVarChar(string s) { s ??= ""; UShort(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    public void EnvChange(byte type, string newValue, string oldValue)
    {
        var nv = Encoding.Unicode.GetBytes(newValue ?? ""); var ov = Encoding.Unicode.GetBytes(oldValue ?? "");
        Byte(0xE3); UShort(1 + 1 + nv.Length + 1 + ov.Length);
        Byte(type); Byte((byte)(newValue ?? "").Length); Bytes(nv); Byte((byte)(oldValue ?? "").Length); Bytes(ov);
    }

    public void EnvChangeBytes(byte type, byte[] newValue, byte[] oldValue)
    {
        Byte(0xE3); UShort(1 + 1 + newValue.Length + 1 + oldValue.Length);
        Byte(type); Byte((byte)newValue.Length); Bytes(newValue); Byte((byte)oldValue.Length); Bytes(oldValue);
    }

    public void Done(byte token, ushort status, long count, int curCmd = 0)
    {
        Byte(token); UShort(status); UShort(curCmd); Long(count);
    }

    public void Message(bool error, int number, byte state, byte cls, string text, string proc, int line)
    {
        text ??= "";
        if (text.Length > 4000) text = text.Substring(0, 4000);
        // Every message carries this one fixed server name, whereas SQL Server sends its own
        // instance name.
        string server = "ralmelio-sqlserver";
        proc ??= "";
        int len = 4 + 1 + 1 + 2 + text.Length * 2 + 1 + server.Length * 2 + 1 + proc.Length * 2 + 4;
        Byte(error ? (byte)0xAA : (byte)0xAB); UShort(len);
        Int(number); Byte(state); Byte(cls); USVarChar(text); BVarChar(server); BVarChar(proc); Int(line);
    }

    public void LoginAck()
    {
        // The login ack always reports TDS 7.4 with one fixed program name and version, whereas
        // SQL Server reports its own version.
        string prog = "Microsoft SQL Server";
        Byte(0xAD); UShort(1 + 4 + 1 + prog.Length * 2 + 4);
        Byte(1); Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 }); BVarChar(prog); Bytes(new byte[] { 10, 50, 0x06, 0x40 });
    }

    public void ReturnStatus(int value) { Byte(0x79); Int(value); }

    // ---- result sets ----

    public void ColMetadata(IList<Column> cols)
    {
        Byte(0x81); UShort(cols.Count);
        foreach (var c in cols)
        {
            // Every column is flagged nullable here, whereas SQL Server reports each column's own
            // nullability.
            UInt(0); UShort(0x0001 | 0x0008); // nullable, updatable unknown
            Byte(c.Type);
            switch (c.Type)
            {
                case 0x26: case 0x68: case 0x6D: Byte((byte)c.Length); break;
                case 0x24: Byte(16); break;
                case 0x6A: Byte(17); Byte(c.Precision); Byte(c.Scale); break;
                case 0x2A: case 0x29: Byte(7); break;
                case 0xE7: UShort(c.Length); Bytes(Collation); break;
                case 0xA5: UShort(c.Length); break;
            }
            BVarChar(c.Name);
        }
    }

    public void Row(IList<Column> cols, object[] values)
    {
        Byte(0xD1);
        for (int i = 0; i < cols.Count; i++) Value(cols[i], values[i]);
    }

    void Plp(byte[] b)
    {
        if (b == null) { Long(-1); return; }
        Long(b.Length);
        if (b.Length > 0) { Int(b.Length); Bytes(b); }
        Int(0);
    }

    void Value(Column c, object v)
    {
        bool nul = v == null || v is DBNull;
        switch (c.Type)
        {
            case 0x26:
                if (nul) { Byte(0); break; }
                Byte((byte)c.Length);
                switch (c.Length)
                {
                    case 1: Byte(Convert.ToByte(v)); break;
                    case 2: UShort((ushort)Convert.ToInt16(v)); break;
                    case 4: Int(Convert.ToInt32(v)); break;
                    default: Long(Convert.ToInt64(v)); break;
                }
                break;
            case 0x68:
                if (nul) { Byte(0); break; }
                Byte(1); Byte((bool)v ? (byte)1 : (byte)0); break;
            case 0x24:
                if (nul) { Byte(0); break; }
                Byte(16); Bytes(((Guid)v).ToByteArray()); break;
            case 0x6D:
                if (nul) { Byte(0); break; }
                if (c.Length == 4) { Byte(4); Bytes(BitConverter.GetBytes(Convert.ToSingle(v))); }
                else { Byte(8); Bytes(BitConverter.GetBytes(Convert.ToDouble(v))); }
                break;
            case 0x6A:
                {
                    if (nul) { Byte(0); break; }
                    decimal d = Convert.ToDecimal(v);
                    var bits = decimal.GetBits(d);
                    int scale = (bits[3] >> 16) & 0xFF;
                    var mag = new BigInteger((uint)bits[0]) | (new BigInteger((uint)bits[1]) << 32) | (new BigInteger((uint)bits[2]) << 64);
                    if (c.Scale > scale) mag *= BigInteger.Pow(10, c.Scale - scale);
                    else if (c.Scale < scale) mag /= BigInteger.Pow(10, scale - c.Scale);
                    Byte(17); Byte(d < 0 ? (byte)0 : (byte)1);
                    var mb = mag.ToByteArray(isUnsigned: true, isBigEndian: false);
                    var b16 = new byte[16];
                    Array.Copy(mb, b16, Math.Min(16, mb.Length));
                    Bytes(b16);
                    break;
                }
            case 0x2A:
                {
                    if (nul) { Byte(0); break; }
                    DateTime dt = v is DateTimeOffset o ? o.LocalDateTime : (DateTime)v;
                    Byte(8);
                    long ticks = dt.TimeOfDay.Ticks;
                    for (int k = 0; k < 5; k++) Byte((byte)(ticks >> (8 * k)));
                    int days = (int)(dt.Date.Ticks / TimeSpan.TicksPerDay);
                    Byte((byte)days); Byte((byte)(days >> 8)); Byte((byte)(days >> 16));
                    break;
                }
            case 0x29:
                {
                    if (nul) { Byte(0); break; }
                    long ticks = ((TimeSpan)v).Ticks;
                    Byte(5);
                    for (int k = 0; k < 5; k++) Byte((byte)(ticks >> (8 * k)));
                    break;
                }
            case 0xE7:
                {
                    byte[] b = nul ? null : Encoding.Unicode.GetBytes(c.Text(v));
                    if (c.Length == 0xFFFF) { Plp(b); break; }
                    if (b == null) { UShort(0xFFFF); break; }
                    UShort(b.Length); Bytes(b); break;
                }
            case 0xA5:
                {
                    byte[] b = nul ? null : (byte[])v;
                    if (c.Length == 0xFFFF) { Plp(b); break; }
                    if (b == null) { UShort(0xFFFF); break; }
                    UShort(b.Length); Bytes(b); break;
                }
        }
    }
}

/// <summary>A result column: the TDS type chosen from the PostgreSQL type and the values read.</summary>
public sealed class Column
{
    public string Name;
    public byte Type;
    public int Length;
    public byte Precision, Scale;

    public string Text(object v) => v switch
    {
        string s => s,
        bool b => b ? "1" : "0",
        DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture),
        IFormattable f => f.ToString(null, System.Globalization.CultureInfo.InvariantCulture),
        Array a => string.Join(",", a.Cast<object>()),
        _ => v.ToString(),
    };

    public static Column For(string name, Type type, IEnumerable<object> values)
    {
        var c = new Column { Name = name };
        var vals = values.Where(v => v != null && v is not DBNull).ToList();
        if (type == typeof(Guid)) c.Type = 0x24;
        else if (type == typeof(bool)) { c.Type = 0x68; c.Length = 1; }
        else if (type == typeof(short) || type == typeof(byte) || type == typeof(sbyte)) { c.Type = 0x26; c.Length = 2; }
        else if (type == typeof(int)) { c.Type = 0x26; c.Length = 4; }
        else if (type == typeof(long)) { c.Type = 0x26; c.Length = 8; }
        else if (type == typeof(double)) { c.Type = 0x6D; c.Length = 8; }
        else if (type == typeof(float)) { c.Type = 0x6D; c.Length = 4; }
        else if (type == typeof(decimal))
        {
            c.Type = 0x6A;
            int scale = 0, intDigits = 1;
            foreach (decimal d in vals.Select(Convert.ToDecimal))
            {
                int s = (decimal.GetBits(d)[3] >> 16) & 0xFF;
                scale = Math.Max(scale, s);
                var ip = Math.Truncate(Math.Abs(d));
                intDigits = Math.Max(intDigits, ip == 0 ? 1 : ip.ToString(System.Globalization.CultureInfo.InvariantCulture).Length);
            }
            scale = Math.Min(scale, 38 - intDigits);
            c.Scale = (byte)scale;
            c.Precision = (byte)Math.Min(38, Math.Max(18, intDigits + scale));
        }
        else if (type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(DateOnly)) c.Type = 0x2A;
        else if (type == typeof(TimeSpan)) c.Type = 0x29;
        else if (type == typeof(byte[]))
        {
            c.Type = 0xA5;
            c.Length = vals.Any(v => ((byte[])v).Length > 8000) ? 0xFFFF : 8000;
        }
        else
        {
            c.Type = 0xE7;
            c.Length = vals.Any(v => c.Text(v).Length > 4000) ? 0xFFFF : 8000;
        }
        return c;
    }
}

/// <summary>Reads what the client sends: LOGIN7 fields and typed RPC values.</summary>
public sealed class TdsReader
{
    readonly byte[] _d;
    public int Pos;
    public TdsReader(byte[] d, int pos = 0) { _d = d; Pos = pos; }
    public bool End => Pos >= _d.Length;
    public byte Byte() => _d[Pos++];
    public byte Peek() => _d[Pos];
    public ushort UShort() { var v = BinaryPrimitives.ReadUInt16LittleEndian(_d.AsSpan(Pos)); Pos += 2; return v; }
    public int Int() { var v = BinaryPrimitives.ReadInt32LittleEndian(_d.AsSpan(Pos)); Pos += 4; return v; }
    public uint UInt() { var v = BinaryPrimitives.ReadUInt32LittleEndian(_d.AsSpan(Pos)); Pos += 4; return v; }
    public long Long() { var v = BinaryPrimitives.ReadInt64LittleEndian(_d.AsSpan(Pos)); Pos += 8; return v; }
    public byte[] Bytes(int n) { var b = _d.AsSpan(Pos, n).ToArray(); Pos += n; return b; }
    public string Ucs2(int chars) { var s = Encoding.Unicode.GetString(_d, Pos, chars * 2); Pos += chars * 2; return s; }
    public string BVarChar() => Ucs2(Byte());
    public void SkipAllHeaders() { if (_d.Length >= 4) { int n = BinaryPrimitives.ReadInt32LittleEndian(_d); if (n >= 4 && n <= _d.Length) Pos = n; } }

    public string Login7Field(int offsetPos, bool password = false)
    {
        int off = BinaryPrimitives.ReadUInt16LittleEndian(_d.AsSpan(offsetPos));
        int len = BinaryPrimitives.ReadUInt16LittleEndian(_d.AsSpan(offsetPos + 2));
        var b = _d.AsSpan(off, len * 2).ToArray();
        if (password)
            for (int i = 0; i < b.Length; i++) { byte x = (byte)(b[i] ^ 0xA5); b[i] = (byte)((x << 4) | (x >> 4)); }
        return Encoding.Unicode.GetString(b);
    }

    byte[] PlpBytes()
    {
        long total = Long();
        if (total == -1) return null;
        var m = new MemoryStream();
        while (true) { int n = Int(); if (n == 0) break; m.Write(_d, Pos, n); Pos += n; }
        return m.ToArray();
    }

    int Skip1() { Byte(); return Byte(); }

    static readonly DateTime Base1900 = new(1900, 1, 1);

    /// <summary>TYPE_INFO then the value of one RPC parameter.</summary>
    public object TypedValue()
    {
        byte type = Byte();
        switch (type)
        {
            case 0x30: return Byte();
            case 0x34: return (short)UShort();
            case 0x38: return Int();
            case 0x7F: return Long();
            case 0x32: return Byte() != 0;
            case 0x3E: return BitConverter.ToDouble(Bytes(8));
            case 0x3B: return BitConverter.ToSingle(Bytes(4));
            case 0x1F: return null;
            case 0x26:
                {
                    Byte(); int n = Byte();
                    return n switch { 0 => null, 1 => (object)Byte(), 2 => (short)UShort(), 4 => Int(), _ => Long() };
                }
            case 0x68: { Byte(); int n = Byte(); return n == 0 ? null : Byte() != 0; }
            case 0x24: { Byte(); int n = Byte(); return n == 0 ? null : new Guid(Bytes(16)); }
            case 0x6D: { Byte(); int n = Byte(); return n == 0 ? null : n == 4 ? BitConverter.ToSingle(Bytes(4)) : BitConverter.ToDouble(Bytes(8)); }
            case 0x6E: case 0x3C: case 0x7A:
                {
                    int n = type == 0x6E ? Skip1() : type == 0x3C ? 8 : 4;
                    if (type == 0x6E && n == 0) return null;
                    if (n == 4) return Int() / 10000m;
                    long hi = (uint)Int(); long lo = UInt();
                    return ((hi << 32) | lo) / 10000m;
                }
            case 0x6F: case 0x3D: case 0x3A:
                {
                    int n = type == 0x6F ? Skip1() : type == 0x3D ? 8 : 4;
                    if (type == 0x6F && n == 0) return null;
                    if (n == 4) { int days = UShort(); int mins = UShort(); return Base1900.AddDays(days).AddMinutes(mins); }
                    int d = Int(); uint t = UInt();
                    return Base1900.AddDays(d).AddTicks((long)Math.Round(t * (10_000_000.0 / 300)));
                }
            case 0x6A: case 0x6C: case 0x37: case 0x3F:
                {
                    Byte(); Byte(); byte scale = Byte();
                    int n = Byte();
                    if (n == 0) return null;
                    bool pos = Byte() == 1;
                    var mag = new BigInteger(Bytes(n - 1), isUnsigned: true, isBigEndian: false);
                    decimal div = 1; for (int k = 0; k < scale; k++) div *= 10;
                    var d = (decimal)mag / div;
                    return pos ? d : -d;
                }
            case 0xA7: case 0xAF: case 0xE7: case 0xEF:
                {
                    int max = UShort(); Bytes(5);
                    bool unicode = type == 0xE7 || type == 0xEF;
                    byte[] b;
                    if (max == 0xFFFF) b = PlpBytes();
                    else { int n = UShort(); b = n == 0xFFFF ? null : Bytes(n); }
                    if (b == null) return null;
                    return unicode ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
                }
            case 0xA5: case 0xAD:
                {
                    int max = UShort();
                    if (max == 0xFFFF) return PlpBytes();
                    int n = UShort(); return n == 0xFFFF ? null : Bytes(n);
                }
            case 0x23: case 0x63: case 0x22:
                {
                    Int(); if (type != 0x22) Bytes(5);
                    int n = Int();
                    if (n == -1) return null;
                    var b = Bytes(n);
                    return type == 0x63 ? Encoding.Unicode.GetString(b) : type == 0x23 ? Encoding.Latin1.GetString(b) : b;
                }
            case 0x28:
                {
                    int n = Byte(); if (n == 0) return null;
                    var b = Bytes(3); int days = b[0] | (b[1] << 8) | (b[2] << 16);
                    return new DateTime((long)days * TimeSpan.TicksPerDay);
                }
            case 0x29: case 0x2A: case 0x2B:
                {
                    byte scale = Byte();
                    int n = Byte(); if (n == 0) return null;
                    int tlen = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
                    var tb = Bytes(tlen); long t = 0;
                    for (int k = tlen - 1; k >= 0; k--) t = (t << 8) | tb[k];
                    long ticks = t * (long)Math.Pow(10, 7 - scale);
                    if (type == 0x29) return new TimeSpan(ticks);
                    var db = Bytes(3); int days = db[0] | (db[1] << 8) | (db[2] << 16);
                    var dt = new DateTime(days * TimeSpan.TicksPerDay + ticks);
                    if (type == 0x2A) return dt;
                    short offset = (short)UShort();
                    // A datetimeoffset parameter comes back as a local DateTime, so its offset is
                    // dropped, whereas SQL Server keeps it.
                    return new DateTimeOffset(dt.AddMinutes(offset), TimeSpan.FromMinutes(offset)).LocalDateTime;
                }
            default:
                // Parameter types not listed above, such as xml or table-valued parameters, fail
                // here with error 8016, whereas SQL Server accepts them.
                throw new TsqlError($"The parameter type 0x{type:X2} is not supported by this server.", 8016);
        }
    }
}
