// Stand-in for SQL Server 2000 (not part of the product): runs T-SQL on SQLite, one file per
// database, translating only what the project's SQL needs, and keeps SQL Server 2000's system
// tables (sysobjects, syscolumns, systypes, syscomments, sysproperties, sysdepends) in step.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

public class SqlError : Exception
{
    public int Number;
    public byte Class;
    public SqlError(int number, byte cls, string message) : base(message) { Number = number; Class = cls; }
}

public class Column
{
    public string Name;
    public string Kind; // int, bit, datetime, decimal, float, string
    public int Size = 4;
    public byte Prec = 38, Scale;
    public bool Long;
}

public class ResultSet
{
    public List<Column> Columns = new();
    public List<object[]> Rows = new();
}

/// <summary>What one batch or procedure gave: result sets, rows-affected counts, return status.</summary>
public class Outcome
{
    public List<object> Items = new(); // ResultSet, or int rows affected
    public int ReturnStatus;
}

public class Engine
{
    const RegexOptions I = RegexOptions.IgnoreCase | RegexOptions.Singleline;
    readonly string dataDir;
    readonly Dictionary<string, SqliteConnection> open = new(StringComparer.OrdinalIgnoreCase);

    static readonly (string name, int id)[] Types =
    {
        ("bigint", 127), ("binary", 173), ("bit", 104), ("char", 175), ("datetime", 61), ("decimal", 106),
        ("float", 62), ("image", 34), ("int", 56), ("money", 60), ("nchar", 239), ("ntext", 99),
        ("numeric", 108), ("nvarchar", 231), ("real", 59), ("smalldatetime", 58), ("smallint", 52),
        ("smallmoney", 122), ("sql_variant", 98), ("text", 35), ("timestamp", 189), ("tinyint", 48),
        ("uniqueidentifier", 36), ("varbinary", 165), ("varchar", 167), ("sysname", 256)
    };

    public Engine(string dataDir)
    {
        this.dataDir = dataDir;
        Directory.CreateDirectory(dataDir);
        CreateDatabase("master", false);
    }

    string FileOf(string db) => Path.Combine(dataDir, db + ".db");

    public bool Exists(string db) => Databases().Any(d => d.Equals(db, StringComparison.OrdinalIgnoreCase));

    public List<string> Databases() =>
        Directory.GetFiles(dataDir, "*.db").Select(f => Path.GetFileNameWithoutExtension(f)).OrderBy(n => n).ToList();

    public string CanonicalName(string db) =>
        Databases().FirstOrDefault(d => d.Equals(db, StringComparison.OrdinalIgnoreCase)) ?? db;

    public void CreateDatabase(string db, bool fresh)
    {
        lock (this)
        {
            if (fresh)
            {
                if (open.Remove(db, out var c)) c.Dispose();
                SqliteConnection.ClearAllPools();
                File.Delete(FileOf(db));
            }
            var con = Connection(db, true);
            Run(con, @"create table if not exists sysobjects (id int primary key, name nvarchar(128) collate nocase, xtype char(2) collate nocase, category int default 0, crdate datetime);
create table if not exists syscolumns (id int, colid smallint, name nvarchar(128) collate nocase, xusertype smallint, length smallint, isnullable int, xprec tinyint, xscale tinyint, cdefault int);
create table if not exists systypes (xusertype smallint, name nvarchar(128) collate nocase);
create table if not exists syscomments (id int, colid smallint, text ntext);
create table if not exists sysproperties (id int, smallid smallint, type tinyint, name nvarchar(128), value nvarchar(4000));
create table if not exists sysdepends (id int, depid int, number smallint, depnumber smallint);", null);
            if (Scalar(con, "select count(*) from systypes") == 0)
                foreach (var t in Types)
                    Run(con, "insert into systypes values (@id, @name)", new() { ["@id"] = t.id, ["@name"] = t.name });
        }
    }

    SqliteConnection Connection(string db, bool create = false)
    {
        if (open.TryGetValue(db, out var con)) return con;
        if (!create && !Exists(db)) throw new SqlError(911, 16, $"Could not locate entry in sysdatabases for database '{db}'.");
        con = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = FileOf(create ? db : CanonicalName(db)), Pooling = false }.ToString());
        con.Open();
        open[db] = con;
        return con;
    }

    static void Run(SqliteConnection con, string sql, Dictionary<string, object> prams)
    {
        using var cmd = Command(con, sql, prams);
        cmd.ExecuteNonQuery();
    }

    static long Scalar(SqliteConnection con, string sql, Dictionary<string, object> prams = null)
    {
        using var cmd = Command(con, sql, prams);
        var v = cmd.ExecuteScalar();
        return v == null || v is DBNull ? 0 : Convert.ToInt64(v);
    }

    static SqliteCommand Command(SqliteConnection con, string sql, Dictionary<string, object> prams)
    {
        var cmd = con.CreateCommand();
        cmd.CommandText = sql;
        if (prams != null)
            foreach (var p in prams)
                cmd.Parameters.AddWithValue(p.Key.StartsWith('@') ? p.Key : "@" + p.Key, ToSqlite(p.Value));
        return cmd;
    }

    static object ToSqlite(object v) => v switch
    {
        null => DBNull.Value,
        bool b => b ? 1 : 0,
        DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
        decimal m => (double)m,
        _ => v
    };

    // ---------------------------------------------------------------- batches

    /// <summary>Runs a batch or a script (batches split on GO lines) on the database db.</summary>
    public void Execute(string db, string sql, Dictionary<string, object> prams, Outcome outcome)
    {
        lock (this)
        {
            // Splits the script on lines holding only GO and runs each piece. SQL Server itself
            // would reject GO as a syntax error and leaves this split to client tools.
            foreach (var batch in Regex.Split(sql, @"^\s*go\s*$", RegexOptions.IgnoreCase | RegexOptions.Multiline))
                if (batch.Trim().Length > 0) ExecuteBatch(db, batch, prams, outcome);
        }
    }

    void ExecuteBatch(string db, string sql, Dictionary<string, object> prams, Outcome outcome)
    {
        var con = Connection(db);
        var head = StripComments(sql).Trim();
        Match m;
        if ((m = Regex.Match(head, @"^(create|alter)\s+(proc|procedure|view)\s+([\[\]\w.]+)", I)).Success)
        {
            string name = ObjectName(m.Groups[3].Value);
            bool view = m.Groups[2].Value.Equals("view", StringComparison.OrdinalIgnoreCase);
            bool alter = m.Groups[1].Value.Equals("alter", StringComparison.OrdinalIgnoreCase);
            long id = ObjectId(con, name);
            if (alter && id == 0) throw new SqlError(208, 16, $"Invalid object name '{name}'.");
            if (!alter && id != 0) throw new SqlError(2714, 16, $"There is already an object named '{name}' in the database.");
            using var tx = con.BeginTransaction();
            // ALTER is done as a drop and re-create, so the object gets a new id, whereas SQL
            // Server keeps the object's id on ALTER.
            if (alter) DropObject(con, name, id);
            if (view) CreateView(con, name, head, sql);
            else
            {
                // Only the header and parameter list are parsed here, and the body is stored
                // unchecked. SQL Server, by contrast, rejects a procedure whose body has a syntax
                // error when it is created.
                ParseProcedure(head);
                Register(con, name, "P", sql);
            }
            tx.Commit();
            return;
        }
        if ((m = Regex.Match(head, @"^create\s+table\s+([\[\]\w.]+)\s*\(", I)).Success)
        {
            int end = Closing(head, m.Length - 1);
            using (var tx = con.BeginTransaction())
            {
                CreateTable(con, ObjectName(m.Groups[1].Value), head.Substring(m.Length, end - m.Length));
                tx.Commit();
            }
            Rest(db, head.Substring(end + 1), prams, outcome);
            return;
        }
        if ((m = Regex.Match(head, @"^drop\s+(table|view|proc|procedure)\s+([\[\]\w.]+)\s*;?", I)).Success)
        {
            string name = ObjectName(m.Groups[2].Value);
            long id = ObjectId(con, name);
            if (id == 0) throw new SqlError(3701, 11, $"Cannot drop the {m.Groups[1].Value.ToLower()} '{name}', because it does not exist in the system catalog.");
            using (var tx = con.BeginTransaction())
            {
                DropObject(con, name, id);
                tx.Commit();
            }
            Rest(db, head.Substring(m.Length), prams, outcome);
            return;
        }
        // Of the ALTER TABLE forms, only ADD and DROP COLUMN are handled here; any other form
        // falls through to the SQLite translation below.
        if ((m = Regex.Match(head, @"^alter\s+table\s+([\[\]\w.]+)\s+(add|drop\s+column)\s+(.*?)\s*;?\s*$", I)).Success)
        {
            AlterTable(con, ObjectName(m.Groups[1].Value), m.Groups[2].Value.ToLower().StartsWith("add"), m.Groups[3].Value);
            return;
        }
        RunSqlite(con, Translate(sql), prams, outcome);
    }

    void Rest(string db, string rest, Dictionary<string, object> prams, Outcome outcome)
    {
        if (rest.Trim().TrimStart(';').Trim().Length > 0) ExecuteBatch(db, rest.Trim().TrimStart(';'), prams, outcome);
    }

    void RunSqlite(SqliteConnection con, string sql, Dictionary<string, object> prams, Outcome outcome)
    {
        // The whole batch runs in one SQLite transaction, and any error rolls all of it back. SQL
        // Server by default ends only the failing statement and keeps the work of earlier
        // statements.
        using var tx = con.BeginTransaction();
        using var cmd = Command(con, sql, prams);
        cmd.Transaction = tx;
        try
        {
            using var reader = cmd.ExecuteReader();
            do
            {
                if (reader.FieldCount > 0) outcome.Items.Add(Read(con, reader));
            } while (reader.NextResult());
            reader.Close();
            // At most one rows-affected count is added for the whole batch, after all result sets,
            // while SQL Server reports a count for each statement.
            if (reader.RecordsAffected >= 0) outcome.Items.Add(reader.RecordsAffected);
            tx.Commit();
        }
        catch (SqliteException e)
        {
            tx.Rollback();
            // Every SQLite constraint failure becomes error 2627, though SQL Server gives other
            // numbers for NOT NULL, foreign key and check violations. All other SQLite errors
            // become 50000.
            throw new SqlError(e.SqliteErrorCode == 19 ? 2627 : 50000, 16, e.Message.Replace("SQLite Error " + e.SqliteErrorCode + ": ", ""));
        }
    }

    static ResultSet Read(SqliteConnection con, SqliteDataReader reader)
    {
        var rs = new ResultSet();
        var decl = new string[reader.FieldCount];
        var schema = reader.GetSchemaTable();
        for (int i = 0; i < reader.FieldCount; i++)
        {
            decl[i] = reader.GetDataTypeName(i);
            // The reader drops "(p,s)" from declared types: a decimal's precision and scale come from syscolumns.
            if (TypeOf(decl[i]).Base is "decimal" or "numeric" && schema.Rows[i]["BaseTableName"] is string table && schema.Rows[i]["BaseColumnName"] is string column)
            {
                using var cmd = Command(con, "select xprec, xscale from syscolumns where id = (select id from sysobjects where name = @t) and name = @c", new() { ["@t"] = table, ["@c"] = column });
                using var r = cmd.ExecuteReader();
                if (r.Read()) decl[i] += "(" + r.GetInt32(0) + "," + r.GetInt32(1) + ")";
            }
        }
        while (reader.Read())
        {
            var row = new object[reader.FieldCount];
            for (int i = 0; i < row.Length; i++) row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
            rs.Rows.Add(row);
        }
        for (int i = 0; i < reader.FieldCount; i++)
        {
            var col = ColumnOf(decl[i], rs.Rows.Select(r => r[i]).ToList());
            col.Name = reader.GetName(i);
            rs.Columns.Add(col);
        }
        return rs;
    }

    /// <summary>The SQL Server type a result column carries, from its declared type or else its values.</summary>
    static Column ColumnOf(string decl, List<object> values)
    {
        var t = TypeOf(decl ?? "");
        var first = values.FirstOrDefault(v => v != null);
        string b = t.Base;
        // When the declared type comes back empty or as blob, the kind is taken from the first
        // non-null value, and a column holding only nulls becomes int. SQL Server would type such
        // a column from its definition.
        if (b == "" || b == "blob" || b == "numeric" && t.Prec == 0 && first is not double)
            b = first switch { long => "int", double => "float", null => "int", _ => "string" };
        var col = new Column();
        switch (b)
        {
            case "int": case "integer": case "smallint": case "tinyint": case "bigint":
                col.Kind = "int";
                col.Size = b == "tinyint" ? 1 : b == "smallint" ? 2 : b == "bigint" ? 8 : 4;
                if (values.Any(v => v is long l && (l > int.MaxValue || l < int.MinValue))) col.Size = 8;
                break;
            case "bit": col.Kind = "bit"; col.Size = 1; break;
            case "datetime": case "smalldatetime": case "date": col.Kind = "datetime"; col.Size = 8; break;
            case "decimal": case "numeric": case "money": case "smallmoney":
                col.Kind = "decimal"; col.Size = 17;
                col.Prec = (byte)(b.EndsWith("money") ? 19 : t.Prec == 0 ? 18 : t.Prec);
                col.Scale = (byte)(b.EndsWith("money") ? 4 : t.Scale);
                break;
            case "float": case "real": case "double": col.Kind = "float"; col.Size = 8; break;
            default:
                col.Kind = "string";
                col.Long = values.Any(v => v != null && Convert.ToString(v, CultureInfo.InvariantCulture).Length > 4000);
                break;
        }
        return col;
    }

    // ---------------------------------------------------------------- translation

    /// <summary>Rewrites the T-SQL the project writes into SQLite's dialect.</summary>
    public static string Translate(string sql)
    {
        sql = Regex.Replace(sql, @"\bobject_id\s*\(((?:[^()']|'[^']*')*)\)", "(select id from sysobjects where name = replace(replace(replace(($1),'dbo.',''),'[',''),']',''))", I);
        sql = Regex.Replace(sql, @"\bobjectproperty\s*\(([^,()]+),\s*'IsView'\s*\)", "(select case when xtype='V' then 1 else 0 end from sysobjects where id = ($1))", I);
        var parts = Regex.Split(sql, @"('(?:[^']|'')*')");
        for (int i = 0; i < parts.Length; i += 2)
        {
            string s = parts[i];
            s = Regex.Replace(s, @"\[?\bdbo\b\]?\.", "", I);
            s = Regex.Replace(s, @"\bgetdate\s*\(\s*\)", "(strftime('%Y-%m-%d %H:%M:%f','now','localtime'))", I);
            s = Regex.Replace(s, @"\bisnull\s*\(", "ifnull(", I);
            // SQLite's length counts trailing spaces, which SQL Server's LEN leaves out.
            s = Regex.Replace(s, @"\blen\s*\(", "length(", I);
            s = Regex.Replace(s, @"@@identity\b", "last_insert_rowid()", I);
            // changes() counts only rows changed by the last INSERT, UPDATE or DELETE, so a SELECT
            // does not set it the way it sets @@ROWCOUNT.
            s = Regex.Replace(s, @"@@rowcount\b", "changes()", I);
            // FOR XML AUTO is dropped, so such a query returns ordinary rows rather than XML.
            s = Regex.Replace(s, @"\bfor\s+xml\s+auto\b", "", I);
            s = Regex.Replace(s, @"\bset\s+nocount\s+(on|off)\b", "", I);
            parts[i] = s;
        }
        sql = string.Concat(parts);
        var top = Regex.Match(sql, @"\bselect\s+top\s+(\d+)\s+", I);
        if (top.Success)
            sql = sql.Remove(top.Index, top.Length).Insert(top.Index, "select ").TrimEnd().TrimEnd(';') + " limit " + top.Groups[1].Value;
        return sql;
    }

    static string StripComments(string sql) => Regex.Replace(sql, @"--[^\n]*", "");

    static string ObjectName(string name)
    {
        name = name.Replace("[", "").Replace("]", "");
        return Regex.Replace(name, @"^dbo\.", "", RegexOptions.IgnoreCase);
    }

    static int Closing(string s, int open)
    {
        int depth = 0;
        bool quoted = false;
        for (int i = open; i < s.Length; i++)
        {
            if (s[i] == '\'') quoted = !quoted;
            else if (!quoted && s[i] == '(') depth++;
            else if (!quoted && s[i] == ')' && --depth == 0) return i;
        }
        throw new SqlError(102, 15, "Incorrect syntax near '('.");
    }

    static List<string> SplitTopLevel(string s)
    {
        var list = new List<string>();
        int depth = 0, start = 0;
        bool quoted = false;
        for (int i = 0; i < s.Length; i++)
        {
            if (s[i] == '\'') quoted = !quoted;
            else if (quoted) continue;
            else if (s[i] == '(') depth++;
            else if (s[i] == ')') depth--;
            else if (s[i] == ',' && depth == 0) { list.Add(s.Substring(start, i - start)); start = i + 1; }
        }
        list.Add(s.Substring(start));
        return list.Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
    }

    record struct SqlType(string Base, int Length, int Prec, int Scale);

    /// <summary>"varchar(100)" gives varchar, 100; "decimal(18,2)" gives decimal, 18, 2.</summary>
    static SqlType TypeOf(string decl)
    {
        var m = Regex.Match(decl.Trim(), @"^\[?(\w+)\]?\s*(?:\(\s*(\w+)\s*(?:,\s*(\d+)\s*)?\))?");
        string b = m.Groups[1].Value.ToLowerInvariant();
        int a1 = m.Groups[2].Success ? (m.Groups[2].Value.Equals("max", StringComparison.OrdinalIgnoreCase) ? -1 : int.Parse(m.Groups[2].Value)) : 0;
        int a2 = m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0;
        return b is "decimal" or "numeric" ? new SqlType(b, 0, a1, a2) : new SqlType(b, a1, 0, 0);
    }

    /// <summary>syscolumns' length, xprec and xscale of a type as SQL Server 2000 stores them.</summary>
    static (int length, int xprec, int xscale) Storage(SqlType t)
    {
        switch (t.Base)
        {
            case "int": return (4, 10, 0);
            case "smallint": return (2, 5, 0);
            case "tinyint": return (1, 3, 0);
            case "bigint": return (8, 19, 0);
            case "bit": return (1, 1, 0);
            case "datetime": return (8, 23, 3);
            case "smalldatetime": return (4, 16, 0);
            case "float": return (8, 53, 0);
            case "real": return (4, 24, 0);
            case "money": return (8, 19, 4);
            case "smallmoney": return (4, 10, 4);
            case "text": case "ntext": case "image": return (16, 0, 0);
            case "uniqueidentifier": return (16, 0, 0);
            case "decimal": case "numeric":
                int p = t.Prec == 0 ? 18 : t.Prec;
                return (p <= 9 ? 5 : p <= 19 ? 9 : p <= 28 ? 13 : 17, p, t.Scale);
            case "nchar": case "nvarchar": return (2 * (t.Length == 0 ? 1 : t.Length), 0, 0);
            default: return (t.Length == 0 ? 1 : t.Length, 0, 0);
        }
    }

    static bool IsText(string b) => b is "char" or "varchar" or "nchar" or "nvarchar" or "text" or "ntext" or "sysname";

    // ---------------------------------------------------------------- catalog

    static long ObjectId(SqliteConnection con, string name) =>
        Scalar(con, "select id from sysobjects where name = @name", new() { ["@name"] = name });

    static long NewId(SqliteConnection con) =>
        Math.Max(Scalar(con, "select max(id) from sysobjects"), Math.Max(Scalar(con, "select max(id) from syscomments"), 1977057000)) + 1;

    static long Register(SqliteConnection con, string name, string xtype, string text)
    {
        long id = NewId(con);
        Run(con, "insert into sysobjects (id, name, xtype, category, crdate) values (@id, @name, @xtype, 0, @now)",
            new() { ["@id"] = id, ["@name"] = name, ["@xtype"] = xtype, ["@now"] = DateTime.Now });
        if (text != null)
            Run(con, "insert into syscomments (id, colid, text) values (@id, 1, @text)", new() { ["@id"] = id, ["@text"] = text });
        return id;
    }

    static void AddColumn(SqliteConnection con, long id, int colid, string name, SqlType t, bool nullable, string defaultText)
    {
        var (length, xprec, xscale) = Storage(t);
        long cdefault = 0;
        if (defaultText != null)
        {
            cdefault = NewId(con);
            Run(con, "insert into syscomments (id, colid, text) values (@id, 1, @text)", new() { ["@id"] = cdefault, ["@text"] = defaultText });
        }
        Run(con, @"insert into syscolumns (id, colid, name, xusertype, length, isnullable, xprec, xscale, cdefault)
values (@id, @colid, @name, (select xusertype from systypes where name = @type), @length, @nullable, @xprec, @xscale, @cdefault)",
            new() { ["@id"] = id, ["@colid"] = colid, ["@name"] = name, ["@type"] = t.Base, ["@length"] = length,
                ["@nullable"] = nullable ? 1 : 0, ["@xprec"] = xprec, ["@xscale"] = xscale, ["@cdefault"] = cdefault });
    }

    void DropObject(SqliteConnection con, string name, long id)
    {
        string xtype = Convert.ToString(Command(con, "select xtype from sysobjects where id = @id", new() { ["@id"] = id }).ExecuteScalar()).Trim().ToUpper();
        if (xtype == "U") Run(con, $"drop table \"{name}\"", null);
        if (xtype == "V") Run(con, $"drop view \"{name}\"", null);
        var p = new Dictionary<string, object> { ["@id"] = id };
        Run(con, "delete from syscomments where id = @id or id in (select cdefault from syscolumns where id = @id)", p);
        Run(con, "delete from syscolumns where id = @id", p);
        Run(con, "delete from sysproperties where id = @id", p);
        Run(con, "delete from sysdepends where id = @id", p);
        Run(con, "delete from sysobjects where id = @id", p);
    }

    record ColumnDef(string Name, SqlType Type, bool Nullable, string Default, string Sqlite);

    static ColumnDef ParseColumn(string def)
    {
        var m = Regex.Match(def, @"^\[?(\w+)\]?\s+(\[?\w+\]?\s*(?:\(\s*\w+\s*(?:,\s*\d+\s*)?\))?)(.*)$", I);
        if (!m.Success) throw new SqlError(102, 15, $"Incorrect syntax near '{def}'.");
        var t = TypeOf(m.Groups[2].Value);
        string rest = m.Groups[3].Value;
        bool identity = Regex.IsMatch(rest, @"\bidentity\b", I);
        bool pk = Regex.IsMatch(rest, @"\bprimary\s+key\b", I);
        bool nullable = !identity && !pk && !Regex.IsMatch(rest, @"\bnot\s+null\b", I);
        var d = Regex.Match(rest, @"\bdefault\s+(\((?:[^()]|\((?:[^()]|\([^()]*\))*\))*\)|'(?:[^']|'')*'|[\w.\-]+\s*\(\s*\)|[\w.\-]+)", I);
        string defaultText = d.Success ? (d.Groups[1].Value.StartsWith("(") ? d.Groups[1].Value : "(" + d.Groups[1].Value + ")") : null;
        // An IDENTITY column that is also the primary key becomes an autoincrement rowid, and its
        // seed and increment are dropped. An IDENTITY on any other column gets no generated values
        // at all.
        string sqlite = identity && pk ? $"\"{m.Groups[1].Value}\" integer primary key autoincrement"
            : $"\"{m.Groups[1].Value}\" {m.Groups[2].Value}{(IsText(t.Base) ? " collate nocase" : "")} {Translate(Regex.Replace(rest, @"\bidentity\s*(\(\s*\d+\s*,\s*\d+\s*\))?", "", I))}";
        return new ColumnDef(m.Groups[1].Value, t, nullable, defaultText, sqlite);
    }

    void CreateTable(SqliteConnection con, string name, string body)
    {
        if (ObjectId(con, name) != 0) throw new SqlError(2714, 16, $"There is already an object named '{name}' in the database.");
        var defs = SplitTopLevel(body);
        var cols = new List<ColumnDef>();
        var sqlite = new List<string>();
        foreach (var def in defs)
        {
            if (Regex.IsMatch(def, @"^(constraint|primary\s+key|foreign\s+key|unique|check)\b", I)) { sqlite.Add(Translate(def)); continue; }
            var c = ParseColumn(def);
            cols.Add(c);
            sqlite.Add(c.Sqlite);
        }
        Run(con, $"create table \"{name}\" ({string.Join(", ", sqlite)})", null);
        long id = Register(con, name, "U", null);
        for (int i = 0; i < cols.Count; i++) AddColumn(con, id, i + 1, cols[i].Name, cols[i].Type, cols[i].Nullable, cols[i].Default);
    }

    void AlterTable(SqliteConnection con, string name, bool add, string what)
    {
        long id = ObjectId(con, name);
        if (id == 0) throw new SqlError(208, 16, $"Invalid object name '{name}'.");
        if (add)
        {
            var c = ParseColumn(what);
            Run(con, $"alter table \"{name}\" add column {c.Sqlite}", null);
            AddColumn(con, id, (int)Scalar(con, "select max(colid) from syscolumns where id = @id", new() { ["@id"] = id }) + 1, c.Name, c.Type, c.Nullable, c.Default);
        }
        else
        {
            string col = what.Trim('[', ']', ' ');
            Run(con, $"alter table \"{name}\" drop column \"{col}\"", null);
            Run(con, "delete from syscolumns where id = @id and name = @name", new() { ["@id"] = id, ["@name"] = col });
        }
    }

    void CreateView(SqliteConnection con, string name, string head, string text)
    {
        var m = Regex.Match(head, @"^(create|alter)\s+view\s+[\[\]\w.]+\s+as\s+(.*)$", I);
        if (!m.Success) throw new SqlError(156, 15, "Incorrect syntax near the keyword 'view'.");
        Run(con, $"create view \"{name}\" as {Translate(m.Groups[2].Value)}", null);
        long id = Register(con, name, "V", text);
        using var cmd = Command(con, $"select name, type from pragma_table_info('{name.Replace("'", "''")}')", null);
        using var r = cmd.ExecuteReader();
        var cols = new List<(string, string)>();
        while (r.Read()) cols.Add((r.GetString(0), r.IsDBNull(1) ? "" : r.GetString(1)));
        r.Close();
        for (int i = 0; i < cols.Count; i++)
        {
            var t = TypeOf(cols[i].Item2);
            if (t.Base == "integer" || t.Base == "") t = new SqlType("int", 0, 0, 0);
            AddColumn(con, id, i + 1, cols[i].Item1, t, true, null);
        }
    }

    // ---------------------------------------------------------------- procedures

    record Param(string Name, SqlType Type, string Default);

    static (List<Param> prams, string body) ParseProcedure(string head)
    {
        var m = Regex.Match(head, @"^(create|alter)\s+proc(?:edure)?\s+[\[\]\w.]+\s*(.*?)\bas\b(.*)$", I);
        if (!m.Success) throw new SqlError(156, 15, "Incorrect syntax near the keyword 'AS'.");
        string decl = m.Groups[2].Value.Trim();
        if (decl.StartsWith('(') && decl.EndsWith(')')) decl = decl[1..^1];
        var prams = new List<Param>();
        foreach (var p in SplitTopLevel(decl))
        {
            var pm = Regex.Match(p, @"^(@\w+)\s+(\w+\s*(?:\(\s*\w+\s*(?:,\s*\d+\s*)?\))?)\s*(?:=\s*('(?:[^']|'')*'|[\w.\-]+))?", I);
            if (!pm.Success) throw new SqlError(102, 15, $"Incorrect syntax near '{p}'.");
            prams.Add(new Param(pm.Groups[1].Value, TypeOf(pm.Groups[2].Value), pm.Groups[3].Success ? pm.Groups[3].Value : null));
        }
        return (prams, m.Groups[3].Value);
    }

    /// <summary>Runs a stored procedure as GenProc* writes them; gives its return status.</summary>
    public int ExecuteProcedure(string db, string name, List<(string name, object value)> args, Outcome outcome)
    {
        lock (this)
        {
            var con = Connection(db);
            var text = Command(con, "select c.text from syscomments c join sysobjects o on o.id = c.id where o.name = @name and o.xtype = 'P'",
                new() { ["@name"] = name }).ExecuteScalar() as string;
            if (text == null) throw new SqlError(2812, 16, $"Could not find stored procedure '{name}'.");
            var (prams, body) = ParseProcedure(StripComments(text).Trim());
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < prams.Count; i++)
            {
                int named = args.FindIndex(a => a.name != null && a.name.Equals(prams[i].Name, StringComparison.OrdinalIgnoreCase));
                object v;
                if (named >= 0) v = args[named].value;
                else if (i < args.Count && args[i].name == null) v = args[i].value;
                else if (prams[i].Default != null) v = Literal(prams[i].Default);
                else throw new SqlError(201, 16, $"Procedure '{name}' expects parameter '{prams[i].Name}', which was not supplied.");
                values[prams[i].Name] = Coerce(v, prams[i].Type);
            }
            // The procedure's own transaction statements are removed, and its body runs inside
            // RunSqlite's single transaction. An error therefore rolls back everything, whatever
            // the procedure's @@ERROR checks say.
            body = Regex.Replace(body, @"\bif\s+@@error\s*(!=|<>)\s*0\s+begin\s+rollback(\s+tran(saction)?)?\s+end\s+else\s+begin\s+commit(\s+tran(saction)?)?\s+end", "", I);
            body = Regex.Replace(body, @"\bbegin\s+tran(saction)?\b", "", I);
            int status = 0;
            // Only a literal RETURN at the very end sets the status, which is 0 otherwise. A
            // RETURN elsewhere, or one with a variable, is not treated as a return.
            var ret = Regex.Match(body, @"\breturn\s*\(?\s*(-?\d+)\s*\)?\s*;?\s*$", I);
            if (ret.Success)
            {
                status = int.Parse(ret.Groups[1].Value);
                body = body.Substring(0, ret.Index);
            }
            // The rest goes to SQLite as plain statements, so T-SQL control of flow such as IF,
            // DECLARE or WHILE does not run as SQL Server would run it.
            if (body.Trim().Length > 0) RunSqlite(con, Translate(body), values, outcome);
            return status;
        }
    }

    static object Literal(string text)
    {
        if (text == null || text.Equals("null", StringComparison.OrdinalIgnoreCase)) return null;
        if (text.StartsWith('\'')) return text[1..^1].Replace("''", "'");
        if (long.TryParse(text, out long l)) return l;
        if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return d;
        return text;
    }

    static object Coerce(object v, SqlType t)
    {
        if (v == null) return null;
        if (t.Base is "datetime" or "smalldatetime" && v is string s && DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)) return d;
        if (t.Base is "int" or "smallint" or "tinyint" or "bigint" or "bit" && v is string n && long.TryParse(n, out long l)) return l;
        return v;
    }

    // ---------------------------------------------------------------- system procedures

    public ResultSet SpDatabases()
    {
        var rs = new ResultSet();
        rs.Columns.Add(new Column { Name = "DATABASE_NAME", Kind = "string" });
        rs.Columns.Add(new Column { Name = "DATABASE_SIZE", Kind = "int" });
        rs.Columns.Add(new Column { Name = "REMARKS", Kind = "string" });
        foreach (var db in Databases())
            rs.Rows.Add(new object[] { db, (long)(new FileInfo(FileOf(db)).Length / 1024), null });
        return rs;
    }

    /// <summary>sp_helptext: the object's text, one row a line, in a column named text.</summary>
    public ResultSet SpHelpText(string db, string name)
    {
        lock (this)
        {
            var con = Connection(db);
            name = ObjectName(name ?? "");
            var text = Command(con, "select c.text from syscomments c join sysobjects o on o.id = c.id where o.name = @name order by c.colid",
                new() { ["@name"] = name }).ExecuteScalar() as string;
            if (text == null)
            {
                if (ObjectId(con, name) == 0) throw new SqlError(15009, 16, $"The object '{name}' does not exist in database '{db}' or is invalid for this operation.");
                throw new SqlError(15197, 16, $"There is no text for object '{name}'.");
            }
            var rs = new ResultSet();
            rs.Columns.Add(new Column { Name = "text", Kind = "string" });
            foreach (Match line in Regex.Matches(text, @"[^\n]*\n|[^\n]+$"))
                rs.Rows.Add(new object[] { line.Value });
            return rs;
        }
    }
}
