// Stand-in for SQL Server 2000 (not part of the product): a TDS 7.4 server on loopback, as the
// public MS-TDS specification describes it, that hands the SQL to SQLite through Engine.
// Usage: SqlServerStandIn --port 14330 --data DIR --user sa --password PWD [--script DB=FILE]...
// Each --script recreates the database DB and runs FILE into it (batches split on GO lines).
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using SqlServerStandIn;

// Parses the arguments as name/value pairs, rebuilds each scripted database through Engine, then
// accepts TDS clients on loopback and gives each connection a Session on a background thread. A
// Session reads whole client messages, passes SQL batches and RPC calls to Engine, and writes the
// results back as TDS tokens split into packets.
Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
var opts = new Dictionary<string, string>();
var scripts = new List<(string db, string file)>();
for (int i = 0; i + 1 < args.Length; i += 2)
{
    if (args[i] == "--script")
    {
        var kv = args[i + 1].Split('=', 2);
        scripts.Add((kv[0], kv[1]));
    }
    else opts[args[i].TrimStart('-')] = args[i + 1];
}
var engine = new Engine(opts.GetValueOrDefault("data", "sqldata"));
foreach (var (db, file) in scripts)
{
    engine.CreateDatabase(db, true);
    engine.Execute(db, File.ReadAllText(file), null, new Outcome());
}
int port = int.Parse(opts.GetValueOrDefault("port", "14330"));
// Binds only to the loopback address, whereas SQL Server listens on the addresses its network
// configuration names.
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}");
while (true)
{
    var client = listener.AcceptTcpClient();
    var session = new Session(client, engine, opts.GetValueOrDefault("user", "sa"), opts.GetValueOrDefault("password", ""));
    new Thread(session.Run) { IsBackground = true }.Start();
}

class Session
{
    // Chinese_PRC_CI_AS: LCID 0x0804, ignore case, kana and width; code page 936.
    static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };
    static readonly Encoding Ansi = Encoding.GetEncoding(936);
    readonly TcpClient client;
    readonly NetworkStream stream;
    readonly Engine engine;
    readonly string user, password;
    string loginDb = "master", db = "master";
    int packetSize = 4096;
    MemoryStream output = new();

    public Session(TcpClient client, Engine engine, string user, string password)
    {
        this.client = client;
        stream = client.GetStream();
        this.engine = engine;
        this.user = user;
        this.password = password;
    }

    public void Run()
    {
        try
        {
            while (true)
            {
                var (type, status, payload) = ReadMessage();
                if (payload == null) break;
                // The reset-connection status bit only restores the login database here; SQL
                // Server's reset also drops temporary tables and restores SET options.
                if ((status & 0x08) != 0) db = loginDb;
                switch (type)
                {
                    case 0x12: PreLogin(); break;
                    case 0x10: if (!Login(payload)) return; break;
                    case 0x01: Batch(payload); break;
                    case 0x03: Rpc(payload); break;
                    case 0x06: Done(0xFD, 0x0020, 0, 0); Flush(); break;
                    default: Done(0xFD, 0, 0, 0); Flush(); break;
                }
            }
        }
        catch (IOException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
        finally { client.Close(); }
    }

    (byte, byte, byte[]) ReadMessage()
    {
        var body = new MemoryStream();
        byte type = 0, status = 0, first = 0;
        bool firstPacket = true;
        var header = new byte[8];
        do
        {
            if (!ReadExactly(header)) return (0, 0, null);
            type = header[0];
            status = header[1];
            if (firstPacket) first = status;
            firstPacket = false;
            int length = header[2] << 8 | header[3];
            var data = new byte[length - 8];
            if (!ReadExactly(data)) return (0, 0, null);
            body.Write(data);
        } while ((status & 0x01) == 0);
        return (type, first, body.ToArray());
    }

    bool ReadExactly(byte[] buffer)
    {
        int read = 0;
        while (read < buffer.Length)
        {
            int n = stream.Read(buffer, read, buffer.Length - read);
            if (n == 0) return false;
            read += n;
        }
        return true;
    }

    void Flush()
    {
        var data = output.ToArray();
        output = new MemoryStream();
        int max = packetSize - 8, offset = 0, id = 1;
        do
        {
            int len = Math.Min(max, data.Length - offset);
            bool last = offset + len >= data.Length;
            var packet = new byte[len + 8];
            packet[0] = 0x04;
            packet[1] = (byte)(last ? 0x01 : 0x00);
            packet[2] = (byte)((len + 8) >> 8);
            packet[3] = (byte)(len + 8);
            packet[6] = (byte)id++;
            Array.Copy(data, offset, packet, 8, len);
            stream.Write(packet);
            offset += len;
        } while (offset < data.Length);
    }

    // ------------------------------------------------------------ writing tokens

    void U8(int v) => output.WriteByte((byte)v);
    void U16(int v) { U8(v); U8(v >> 8); }
    void U32(long v) { U16((int)v); U16((int)(v >> 16)); }
    void U64(long v) { U32(v); U32(v >> 32); }
    void Bytes(byte[] b) => output.Write(b);
    void BVarChar(string s) { U8(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    void USVarChar(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    void Done(byte token, int status, int curcmd, long rows)
    {
        U8(token); U16(status); U16(curcmd); U64(rows);
    }

    void EnvChange(byte type, string newValue, string oldValue)
    {
        var b = new MemoryStream();
        b.WriteByte(type);
        b.WriteByte((byte)newValue.Length); b.Write(Encoding.Unicode.GetBytes(newValue));
        b.WriteByte((byte)oldValue.Length); b.Write(Encoding.Unicode.GetBytes(oldValue));
        U8(0xE3); U16((int)b.Length); Bytes(b.ToArray());
    }

    void Error(int number, byte cls, string message, string proc = "")
    {
        var b = new MemoryStream();
        var save = output; output = b;
        U32(number); U8(1); U8(cls); USVarChar(message); BVarChar("CODEPLUS-STANDIN"); BVarChar(proc); U32(1);
        output = save;
        U8(0xAA); U16((int)b.Length); Bytes(b.ToArray());
    }

    void ResultSet(ResultSet rs, byte doneToken, bool more)
    {
        U8(0x81); U16(rs.Columns.Count);
        foreach (var c in rs.Columns)
        {
            // Every column is sent as nullable with user type 0, unlike SQL Server, which reports
            // each column's actual nullability and type.
            U32(0); U16(0x0001);
            switch (c.Kind)
            {
                case "int": U8(0x26); U8(c.Size); break;
                case "bit": U8(0x68); U8(1); break;
                case "datetime": U8(0x6F); U8(8); break;
                case "decimal": U8(0x6A); U8(17); U8(c.Prec); U8(c.Scale); break;
                case "float": U8(0x6D); U8(8); break;
                // All other columns go out as nvarchar with one fixed collation, and binary values
                // become hex text in Value, whereas SQL Server sends varchar, char, text and
                // binary columns under their own types.
                default: U8(0xE7); U16(c.Long ? 0xFFFF : 8000); Bytes(Collation); break;
            }
            BVarChar(c.Name);
        }
        foreach (var row in rs.Rows)
        {
            U8(0xD1);
            for (int i = 0; i < row.Length; i++) Value(rs.Columns[i], row[i]);
        }
        Done(doneToken, (more ? 0x0001 : 0) | 0x0010, 0xC1, rs.Rows.Count);
    }

    void Value(Column c, object v)
    {
        var inv = CultureInfo.InvariantCulture;
        try
        {
            switch (c.Kind)
            {
                case "int":
                    if (v == null) { U8(0); return; }
                    long l = Convert.ToInt64(v, inv);
                    U8(c.Size);
                    if (c.Size == 1) U8((int)l); else if (c.Size == 2) U16((int)l); else if (c.Size == 4) U32(l); else U64(l);
                    return;
                case "bit":
                    if (v == null) { U8(0); return; }
                    U8(1); U8(Convert.ToInt64(v, inv) != 0 ? 1 : 0);
                    return;
                case "datetime":
                    if (v == null || !DateTime.TryParse(Convert.ToString(v, inv), inv, DateTimeStyles.None, out var d)) { U8(0); return; }
                    U8(8);
                    U32((d.Date - new DateTime(1900, 1, 1)).Days);
                    U32((long)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3));
                    return;
                case "decimal":
                    if (v == null) { U8(0); return; }
                    decimal m = Math.Round(Convert.ToDecimal(v, inv), c.Scale);
                    var mag = BigInteger.Abs(new BigInteger(m * (decimal)Math.Pow(10, c.Scale)));
                    var bytes = new byte[16];
                    mag.ToByteArray(isUnsigned: true).CopyTo(bytes, 0);
                    U8(17); U8(m < 0 ? 0 : 1); Bytes(bytes);
                    return;
                case "float":
                    if (v == null) { U8(0); return; }
                    U8(8); Bytes(BitConverter.GetBytes(Convert.ToDouble(v, inv)));
                    return;
                default:
                    string s = v is byte[] raw ? Convert.ToHexString(raw) : Convert.ToString(v, inv);
                    if (c.Long)
                    {
                        if (v == null) { U64(-1); return; }
                        var text = Encoding.Unicode.GetBytes(s);
                        U64(text.Length);
                        if (text.Length > 0) { U32(text.Length); Bytes(text); }
                        U32(0);
                        return;
                    }
                    if (v == null) { U16(0xFFFF); return; }
                    var b = Encoding.Unicode.GetBytes(s);
                    U16(b.Length); Bytes(b);
                    return;
            }
        }
        catch (FormatException) { U8(0); }
    }

    // ------------------------------------------------------------ messages

    void PreLogin()
    {
        // VERSION, ENCRYPTION (not supported, so no TLS follows), INSTOPT, THREADID, MARS.
        byte[][] data = { new byte[] { 8, 0, 0x07, 0xF7, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
        int offset = data.Length * 5 + 1;
        for (int i = 0; i < data.Length; i++)
        {
            U8(i); U8(offset >> 8); U8(offset); U8(0); U8(data[i].Length);
            offset += data[i].Length;
        }
        U8(0xFF);
        foreach (var d in data) Bytes(d);
        Flush();
    }

    static string LoginString(byte[] p, int at)
    {
        int offset = BitConverter.ToUInt16(p, at), length = BitConverter.ToUInt16(p, at + 2);
        return Encoding.Unicode.GetString(p, offset, length * 2);
    }

    bool Login(byte[] p)
    {
        packetSize = Math.Clamp(BitConverter.ToInt32(p, 8), 512, 32767);
        string loginUser = LoginString(p, 40);
        int pwOffset = BitConverter.ToUInt16(p, 44), pwLength = BitConverter.ToUInt16(p, 46);
        var pw = new byte[pwLength * 2];
        for (int i = 0; i < pw.Length; i++)
        {
            int b = p[pwOffset + i] ^ 0xA5;
            pw[i] = (byte)((b << 4 & 0xF0) | (b >> 4 & 0x0F));
        }
        string requested = LoginString(p, 68);
        if (requested == "") requested = "master";
        // Only the one configured user and password are accepted; SQL Server checks its own logins
        // and also offers Windows authentication.
        if (loginUser != user || Encoding.Unicode.GetString(pw) != password)
        {
            Error(18456, 14, $"Login failed for user '{loginUser}'.");
            Done(0xFD, 0x0002, 0, 0);
            Flush();
            return false;
        }
        if (!engine.Exists(requested))
        {
            Error(4060, 11, $"Cannot open database \"{requested}\" requested by the login. The login failed.");
            Done(0xFD, 0x0002, 0, 0);
            Flush();
            return false;
        }
        loginDb = db = engine.CanonicalName(requested);
        EnvChange(1, db, "master");
        U8(0xE3); U16(8); U8(7); U8(5); Bytes(Collation); U8(0);
        EnvChange(2, "us_english", "");
        var ack = new MemoryStream();
        var save = output; output = ack;
        U8(1); Bytes(new byte[] { 0x74, 0, 0, 0x04 }); BVarChar("Microsoft SQL Server"); U8(8); U8(0); U8(0x07); U8(0xF7);
        output = save;
        U8(0xAD); U16((int)ack.Length); Bytes(ack.ToArray());
        EnvChange(4, packetSize.ToString(), "4096");
        Done(0xFD, 0, 0, 0);
        Flush();
        return true;
    }

    static int SkipHeaders(byte[] p) => p.Length >= 4 && BitConverter.ToInt32(p, 0) is int n && n >= 4 && n <= p.Length ? n : 0;

    void Batch(byte[] p)
    {
        int at = SkipHeaders(p);
        string sql = Encoding.Unicode.GetString(p, at, p.Length - at);
        var outcome = new Outcome();
        try
        {
            engine.Execute(db, sql, null, outcome);
            WriteOutcome(outcome, 0xFD, true);
        }
        catch (SqlError e)
        {
            WriteOutcome(outcome, 0xFD, false);
            Error(e.Number, e.Class, e.Message);
            Done(0xFD, 0x0002, 0, 0);
        }
        Flush();
    }

    /// <summary>Result sets and counts; final says this closes the message.</summary>
    void WriteOutcome(Outcome outcome, byte token, bool final)
    {
        for (int i = 0; i < outcome.Items.Count; i++)
        {
            bool more = !final || i < outcome.Items.Count - 1;
            if (outcome.Items[i] is ResultSet rs) ResultSet(rs, token, more);
            else Done(token, (more ? 0x0001 : 0) | 0x0010, 0, (int)outcome.Items[i]);
        }
        if (final && outcome.Items.Count == 0) Done(token, 0, 0, 0);
    }

    void Rpc(byte[] p)
    {
        var r = new Reader(p, SkipHeaders(p));
        string proc;
        int nameLength = r.U16();
        if (nameLength == 0xFFFF)
        {
            int id = r.U16();
            // Only procedure id 10 is known by number here; SQL Server also accepts its other
            // built-in ids, such as sp_prepare, which here become a "#" name and go to
            // ExecuteProcedure.
            proc = id == 10 ? "sp_executesql" : "#" + id;
        }
        else proc = r.UnicodeString(nameLength);
        r.U16();
        var prams = new List<(string name, object value)>();
        while (r.At < p.Length && p[r.At] != 0x80 && p[r.At] != 0xFF && p[r.At] != 0xFE)
        {
            string name = r.UnicodeString(r.U8());
            r.U8();
            prams.Add((name == "" ? null : name, r.TypedValue()));
        }
        var outcome = new Outcome();
        string shortName = proc.Replace("[", "").Replace("]", "");
        if (shortName.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase)) shortName = shortName[4..];
        try
        {
            switch (shortName.ToLowerInvariant())
            {
                case "sp_executesql":
                    var values = prams.Skip(2).Where(x => x.name != null).ToDictionary(x => x.name, x => x.value);
                    engine.Execute(db, (string)prams[0].value, values, outcome);
                    break;
                case "sp_databases":
                    outcome.Items.Add(engine.SpDatabases());
                    break;
                case "sp_helptext":
                    outcome.Items.Add(engine.SpHelpText(db, prams.Count > 0 ? Convert.ToString(prams[0].value) : null));
                    break;
                default:
                    outcome.ReturnStatus = engine.ExecuteProcedure(db, shortName, prams, outcome);
                    break;
            }
            WriteOutcome(outcome, 0xFF, false);
            U8(0x79); U32(outcome.ReturnStatus);
            Done(0xFE, 0, 0, 0);
        }
        catch (SqlError e)
        {
            WriteOutcome(outcome, 0xFF, false);
            Error(e.Number, e.Class, e.Message, shortName);
            Done(0xFE, 0x0002, 0, 0);
        }
        Flush();
    }

    /// <summary>Reads RPC parameter data: TYPE_INFO then the value.</summary>
    class Reader
    {
        readonly byte[] p;
        public int At;
        public Reader(byte[] p, int at) { this.p = p; At = at; }
        public int U8() => p[At++];
        public int U16() { int v = BitConverter.ToUInt16(p, At); At += 2; return v; }
        public long U32() { long v = BitConverter.ToUInt32(p, At); At += 4; return v; }
        public byte[] Take(int n) { var b = p.AsSpan(At, n).ToArray(); At += n; return b; }
        public string UnicodeString(int chars) => Encoding.Unicode.GetString(Take(chars * 2));

        public object TypedValue()
        {
            int type = U8();
            switch (type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F:
                {
                    U8();
                    int len = U8();
                    if (len == 0) return null;
                    var b = Take(len);
                    return type switch
                    {
                        0x26 => len == 1 ? b[0] : len == 2 ? BitConverter.ToInt16(b) : len == 4 ? BitConverter.ToInt32(b) : (object)BitConverter.ToInt64(b),
                        0x68 => b[0] != 0,
                        0x6D => len == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b),
                        0x6E => len == 4 ? BitConverter.ToInt32(b) / 10000m : ((long)BitConverter.ToInt32(b, 0) << 32 | BitConverter.ToUInt32(b, 4)) / 10000m,
                        _ => len == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b, 2)) : DateTimeOf(b)
                    };
                }
                case 0x6A: case 0x6C:
                {
                    U8(); U8(); int scale = U8();
                    int len = U8();
                    if (len == 0) return null;
                    int sign = U8();
                    var mag = new BigInteger(Take(len - 1), isUnsigned: true);
                    decimal d = (decimal)mag / (decimal)Math.Pow(10, scale);
                    return sign == 0 ? -d : d;
                }
                case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD:
                {
                    int max = U16();
                    if (type is 0xA7 or 0xAF or 0xE7 or 0xEF) Take(5);
                    byte[] b;
                    if (max == 0xFFFF)
                    {
                        long total = BitConverter.ToInt64(Take(8));
                        if (total == -1) return null;
                        var ms = new MemoryStream();
                        for (long chunk; (chunk = U32()) > 0;) ms.Write(Take((int)chunk));
                        b = ms.ToArray();
                    }
                    else
                    {
                        int len = U16();
                        if (len == 0xFFFF) return null;
                        b = Take(len);
                    }
                    return Decode(type, b);
                }
                case 0x23: case 0x63: case 0x22:
                {
                    U32();
                    if (type != 0x22) Take(5);
                    long len = U32();
                    if (len == 0xFFFFFFFF) return null;
                    return Decode(type, Take((int)len));
                }
                case 0x1F: return null;
                default: throw new SqlError(8009, 16, $"The parameter type 0x{type:X2} is not supported by this stand-in.");
            }
        }

        static object Decode(int type, byte[] b) => type switch
        {
            0xE7 or 0xEF or 0x63 => Encoding.Unicode.GetString(b),
            0xA5 or 0xAD or 0x22 => b,
            _ => Ansi.GetString(b)
        };

        static DateTime DateTimeOf(byte[] b) =>
            new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) / 0.3));
    }
}
