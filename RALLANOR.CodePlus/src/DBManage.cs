/*
 * Reads SQL Server catalog metadata. Database, table, view and procedure lists come back as open
 * readers, while GetColumns turns syscolumns rows into DBColumn objects. Each method creates its
 * own Database, sets DatabaseName and runs its query. Methods that return a SqlDataReader leave
 * the connection open until the caller closes the reader, because Database opens readers with
 * CommandBehavior.CloseConnection. View column captions are not read from the view's own rows:
 * GetViewColumnsCHName fetches the view text with sp_helptext, parses the select list with
 * AnalyseSqlColumns, and follows the source object through nested views down to a table's
 * sysproperties value.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

namespace RALLANOR.CodePlus
{
	public class DBManage
	{
		/// <summary>
		/// Runs the sp_databases system procedure against the default master database. The caller
		/// owns the returned reader and must close it to release the connection.
		/// </summary>
		public SqlDataReader GetDataBaseList()
		{
			Database data = new Database();
			SqlDataReader dataReader = null;
			data.RunProc("sp_databases",out dataReader);
			return dataReader;
		}

		public SqlDataReader GetTableList(string dbName)
		{
			Database data = new Database();
			data.DatabaseName = dbName;
			SqlDataReader dataReader = null;
            // xtype 'u' selects user tables; the table named dtproperties is left out and names
            // are sorted.
            data.RunCommand("SELECT name FROM sysobjects where xtype='u' and name<>'dtproperties' order by name", out dataReader);
			return dataReader;
		}

		public SqlDataReader GetDBViewList(string dbName)
		{
			Database data = new Database();
			data.DatabaseName = dbName;
			SqlDataReader dataReader = null;
			// xtype 'v' selects views, further filtered by category=0. The reader stays open for
			// the caller.
			data.RunCommand("SELECT name FROM sysobjects where xtype='v' and category=0 order by name",out dataReader);
			return dataReader;
		}

		public SqlDataReader GetDBProcList(string dbName)
		{
			Database data = new Database();
			data.DatabaseName = dbName;
			SqlDataReader dataReader = null;
			// Same shape as the view query, with xtype 'p' for stored procedures.
			data.RunCommand("SELECT name FROM sysobjects where xtype='p' and category=0 order by name",out dataReader);
			return dataReader;
		}

		public ArrayList GetColumns(string dbName,string tbName)
		{
			Database data = new Database();
			data.DatabaseName = dbName;
			SqlDataReader reader = null;

            // Decided by a separate query before the main one, because views use a different join
            // and a different caption lookup.
            bool isView = IsView(dbName, tbName);
			string sqlCmd = string.Empty;
			if(!isView)
			{
                // Table branch: joins the type name, the default text from syscomments and the
                // sysproperties value used as caption. isView and depid are constant 0 so both
                // branches expose the same column names.
                sqlCmd = "SELECT syscolumns.id,syscolumns.name, systypes.name AS type, " +
                    " syscolumns.length,syscolumns.isnullable,syscolumns.xprec,syscolumns.xscale,syscomments.text,sysproperties.value,0 as isView,0 as depid " +
                    " FROM syscolumns INNER JOIN systypes ON syscolumns.xusertype = systypes.xusertype left join syscomments " +
                    " on syscolumns.cdefault=syscomments.id left join sysproperties on syscolumns.id=sysproperties.id and syscolumns.colid=sysproperties.smallid " +
                    " WHERE syscolumns.id = OBJECT_ID(@tbName) and syscolumns.name<>'dtproperties' ORDER BY syscolumns.colid";
			}
			else
			{
                // View branch: joins sysdepends to reach the underlying column for each view
                // column. The loop below skips repeated names only when this branch is used.
                sqlCmd =
                    @"SELECT dbo.syscolumns.id, dbo.syscolumns.colid, dbo.syscolumns.name, dbo.systypes.name AS type, dbo.syscolumns.length, 
   dbo.syscolumns.isnullable, dbo.syscolumns.xprec, dbo.syscolumns.xscale, dbo.syscomments.text, dbo.sysproperties.[value],
   objectproperty(dbo.sysdepends.depid, 'IsView') as isView,dbo.sysdepends.depid
FROM dbo.syscolumns col INNER JOIN
   dbo.sysdepends ON col.id = dbo.sysdepends.depid AND col.colid = dbo.sysdepends.depnumber RIGHT OUTER JOIN
  dbo.syscolumns ON col.name = dbo.syscolumns.name AND dbo.sysdepends.id = dbo.syscolumns.id INNER JOIN
   dbo.systypes ON dbo.syscolumns.xusertype = dbo.systypes.xusertype LEFT OUTER JOIN
   dbo.syscomments ON dbo.syscolumns.cdefault = dbo.syscomments.id LEFT OUTER JOIN
   dbo.sysproperties ON col.id = dbo.sysproperties.id AND col.colid = dbo.sysproperties.smallid
WHERE (dbo.syscolumns.id = OBJECT_ID(@tbName)) AND (dbo.syscolumns.name <> 'dtproperties')
ORDER BY dbo.syscolumns.colid";
			}
			// A null name is sent as an empty string rather than DBNull.
			SqlParameter[] prams =
					{
						data.MakeInParam("@tbName",SqlDbType.NVarChar,776,tbName ?? string.Empty)
					};
			data.RunCommand(sqlCmd,prams,out reader);
            ArrayList list = new ArrayList();
            string allColumns = string.Empty;

			// Each row becomes one DBColumn, in colid order.
			while(reader.Read())
			{
                // allColumns holds every added name prefixed by a dot, for example ".id.name"
                // after two rows. A third row named NAME is then skipped by the case-insensitive
                // check.
                if (isView && HasAddedColumn(allColumns,reader["name"].ToString()))
                {
                    continue;
                }
				DBColumn column = new DBColumn();
				column.Name = reader["name"].ToString();
				column.Type = reader["type"].ToString();
				column.Length = int.Parse(reader["length"].ToString());
				// isnullable 1 maps to true; any other value maps to false.
				column.IsNullAble = int.Parse(reader["isnullable"].ToString())==1? true:false;
				column.Xprec = int.Parse(reader["xprec"].ToString());
				column.Xscale = int.Parse(reader["xscale"].ToString());
                column.DefaultValue = reader["text"].ToString();
                if (isView)
                {
                    // View captions are resolved through the view definition, which costs extra
                    // queries for every column.
                    column.CHName = GetViewColumnsCHName(dbName, tbName, column.Name);
                }
                else
                {
                    column.CHName = reader["value"].ToString();
                }

                allColumns += "." + reader["name"].ToString();
				list.Add(column);
			}
			// Closing the reader also closes the connection through CloseConnection; Close and
			// Dispose then release the Database object.
			reader.Close();
			reader = null;
			data.Close();
			data.Dispose();

            if (list.Count > 15)
            {
                list.Clear();
                return null;
            }
            else
			    return list;
		}

        /// <summary>
        /// Splits the dot-joined list and compares each part trimmed and lower-cased. Because the
        /// list starts with a dot, its first part is empty, so an empty current name also returns
        /// true.
        /// </summary>
        private bool HasAddedColumn(string allcolumns, string current)
        {
            bool result = false;

            string[] arr = allcolumns.Split('.');
            foreach (string column in arr)
            {
                if (column.ToLower().Trim() == current.ToLower().Trim())
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Looks the name up in sysobjects of dbName. Only the first row is read, and a name that
        /// is not found returns false.
        /// </summary>
        private bool IsView(string dbName,string tbName)
        {
            Database data = new Database();
            data.DatabaseName = dbName;
            SqlDataReader dataReader = null;
            string sqlCmd = @"select xtype from sysobjects where name = @tbName";
            SqlParameter[] prams =
                    {
                        data.MakeInParam("@tbName",SqlDbType.NVarChar,776,tbName ?? string.Empty)
                    };
            data.RunCommand(sqlCmd, prams, out dataReader);
            bool result = false;
            if (dataReader.Read())
            {
                // xtype 'v' marks a view; Trim and ToLower tolerate padding and case in the stored
                // code.
                result = dataReader["xtype"].ToString().ToLower().Trim() == "v";
            }

            dataReader.Close();
            dataReader = null;
            data.Close();
            data.Dispose();

            return result;
        }

        /// <summary>
        /// Recurses while the source object is itself a view, so a view built on another view
        /// resolves down to the base table. If parsing fails at any level, the result is empty.
        /// </summary>
        private string GetViewColumnsCHName(string dbName,string tbName,string columnName)
        {
            string CHName = string.Empty;

            string viewSql = GetProcSource(dbName, tbName);
            string sourceTable = string.Empty;
            string sourceColumn = string.Empty;

            if (AnalyseSqlColumns(viewSql,columnName,out sourceTable,out sourceColumn))
            {
                if (!IsView(dbName, sourceTable))
                {
                    CHName = GetTableColCHName(dbName, sourceTable, sourceColumn);
                }
                else
                {
                    CHName = GetViewColumnsCHName(dbName, sourceTable, sourceColumn);
                }
            }

            return CHName;
        }

        /// <summary>
        /// Returns the sysproperties value for one column of a table, or empty when no property row
        /// exists.
        /// </summary>
        private string GetTableColCHName(string dbName,string tbName,string columnName)
        {
            string CHName = string.Empty;

            string sql = @"SELECT dbo.sysproperties.[value] FROM dbo.syscolumns INNER JOIN 
			dbo.sysproperties ON dbo.syscolumns.id = dbo.sysproperties.id AND 
			dbo.syscolumns.colid = dbo.sysproperties.smallid where dbo.syscolumns.id = object_id(@tbName) and dbo.syscolumns.name = @columnName";

            Database data = new Database();
            data.DatabaseName = dbName;

            SqlParameter[] prams =
                    {
                        data.MakeInParam("@tbName",SqlDbType.NVarChar,776,tbName ?? string.Empty),
                        data.MakeInParam("@columnName",SqlDbType.NVarChar,776,columnName ?? string.Empty)
                    };

            SqlDataReader dataReader = null;
            data.RunCommand(sql, prams, out dataReader);

            if (dataReader.Read())
            {
                CHName = dataReader["value"].ToString();
            }
            else
            {
                CHName = string.Empty;
            }

            dataReader.Close();
            dataReader = null;
            data.Close();
            data.Dispose();

            return CHName;
        }

        /// <summary>
        /// Finds the select-list entry naming viewColumn and splits it into owner, table and
        /// column. Example: text "CREATE VIEW v AS SELECT dbo.t.a, dbo.t.b AS bb FROM dbo.t" with
        /// viewColumn "bb" is cut to "SELECT dbo.t.a, dbo.t.b AS bb " and split at commas. It
        /// matches " dbo.t.b AS bb ", splits that into " dbo", "t" and "b AS bb ", and gives table
        /// "t" and column "b".
        /// </summary>
        private bool AnalyseSqlColumns(string viewSql,string viewColumn,out string sourceTable,out string sourceColumn)
        {
            // Line breaks from the sp_helptext rows are removed so the keyword searches run over
            // one line.
            viewSql = viewSql.Replace("\r\n", string.Empty);
            string keyword = "FROM";
            // Keeps the text up to the first FROM, case-insensitive. A definition with no FROM
            // gives IndexOf -1, and Substring throws ArgumentOutOfRangeException.
            string matchStr = viewSql.Substring(0, viewSql.IndexOf(keyword, StringComparison.OrdinalIgnoreCase));
            keyword = "SELECT";
            matchStr = matchStr.Substring(matchStr.IndexOf(keyword, StringComparison.OrdinalIgnoreCase));
            string[] allcolumns = matchStr.Split(',');
            foreach (string column in allcolumns)
            {
                // Whole-word, case-sensitive match, so "b" does not match inside "bb"; the first
                // matching entry wins. If none matches, matchStr stays the whole select list.
                if (System.Text.RegularExpressions.Regex.IsMatch(column, @"\b" + System.Text.RegularExpressions.Regex.Escape(viewColumn) + @"\b"))
                {
                    matchStr = column;
                    break;
                }
            }

            string[] arr = matchStr.Split('.');
            // Only entries written with exactly two dots (owner.table.column) resolve; a bare
            // column or a table.column entry returns false.
            if (arr.Length != 3)
            {
                sourceTable = string.Empty;
                sourceColumn = string.Empty;
                return false;
            }
            else
            {
                sourceTable = arr[1];
                if (arr[2].IndexOf(" AS ", StringComparison.OrdinalIgnoreCase) != -1)
                {
                    keyword = " AS ";
                    // Cuts everything from " AS " onward, keeping the source column before the
                    // alias; this branch does not trim.
                    sourceColumn = arr[2].Remove(arr[2].IndexOf(keyword, StringComparison.OrdinalIgnoreCase), arr[2].Length - arr[2].IndexOf(keyword, StringComparison.OrdinalIgnoreCase));
                }
                else
                {
                    sourceColumn = arr[2].Trim();
                }
                return true;
            }
        }

        /// <summary>
        /// Returns true when ExecuteNonQuery reports a nonzero count, which includes -1 for
        /// statements that report no row count. Zero rows, or an exception, leave i at 0 and give
        /// false.
        /// </summary>
        public bool RunSQL(string sql,string dbName)
        {
           
            Database data = new Database();
            data.DatabaseName = dbName;
            int i = 0;
            try
            {
                i = data.RunCommand(sql);
            }
            catch { }
            data.Close();
            data.Dispose();
            if (i != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The reader is null if the command throws; otherwise the caller must close it, which also
        /// closes the connection.
        /// </summary>
        public void RunSQL(string sql,string dbName,out SqlDataReader reader)
        {
            Database data = new Database();
            data.DatabaseName = dbName;
            reader = null;
            try
            {
                data.RunCommand(sql,out reader);
            }
            catch { } 
        }

        /// <summary>
        /// sp_helptext returns the object text over several rows. They are joined in order with no
        /// separator, so any line breaks inside the rows are kept.
        /// </summary>
        public string GetProcSource(string dbName,string procName)
        {
            Database data = new Database();
            data.DatabaseName = dbName;
            SqlDataReader reader = null;
            SqlParameter[] prams =
					{
						data.MakeInParam("@objname",SqlDbType.NVarChar,766,procName)
						};
            data.RunProc("sp_helptext", prams, out reader);
            string retStr = string.Empty;
            while (reader.Read())
            {
                retStr += reader["text"].ToString();
            }
            reader.Close();
            reader = null;
            data.Close();
            data.Dispose();

            return retStr;
        }
	}

	/// <summary>
	/// Holds one column's metadata as filled by GetColumns. Length, Xprec and Xscale copy the
	/// syscolumns values, and DefaultValue is the raw syscomments text, empty when the column has
	/// no default.
	/// </summary>
	public class DBColumn
	{
		private string m_name;
		private string m_type;
		private int m_length;
		private bool m_isnullable;
		private int m_xprec;
		private int m_xscale;
		private string m_defaultValue;
		private string m_CHName;

        public string CHName
        {
            get { return m_CHName; }
            set { m_CHName = value; }
        }

		public string DefaultValue
		{
			get{return m_defaultValue;}
			set{m_defaultValue = value;}
		}

		public int Xprec
		{
			get{return m_xprec;}
			set{m_xprec = value;}
		}

		public int Xscale
		{
			get{return m_xscale;}
			set{m_xscale = value;}
		}

		public bool IsNullAble
		{
			get{return m_isnullable;}
			set{m_isnullable = value;}
		}

		public string Name
		{
			get{return m_name;}
			set{m_name = value;}
		}

		public string Type
		{
			get{return m_type;}
			set{m_type = value;}
		}

		public int Length
		{
			get{return m_length;}
			set{m_length = value;}
		}
	}
}
