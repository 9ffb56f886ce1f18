/*
 * Wraps one SqlConnection per instance for running stored procedures and text commands with
 * optional parameters. The connection opens lazily on the first command against DatabaseName. It
 * stays open until Close, Dispose, or the closing of a returned reader, since readers use
 * CommandBehavior.CloseConnection. The server part of the connection string is built once from app
 * settings and shared by all instances through a static field.
 */
using System;
using System.Data.SqlClient;
using System.Data;

namespace RALLANOR.CodePlus
{
	public class Database:IDisposable
	{
		private SqlConnection con;
		private string database = "master";
        /// <summary>
        /// Cached for the process; empty means not built yet. The built string ends with
        /// "database=" so Open can append the database name, "master" by default.
        /// </summary>
        private static string ConnString = string.Empty;
        private string connString
        {
            get
            {
                if(ConnString!=string.Empty)
                    return ConnString;

                // Local mode uses Windows authentication. Otherwise the user and password are
                // decrypted from settings with a key made of the first eight characters of
                // GlobalSetting.MD5 of the server address.
                if(GlobalSetting.AppConfigGet("LinkLocalSQLServer")=="true")
                    ConnString = "server=(local);Integrated Security=SSPI;database=";
                else
                {
                    string serverUri = GlobalSetting.AppConfigGet("RemoteSQLServerUri");
                    string depkey = GlobalSetting.MD5(serverUri).Substring(0,8);
                    string user = GlobalSetting.DESDecrypt(GlobalSetting.AppConfigGet("RemoteSQLServerUser"),depkey);
                    string pwd = GlobalSetting.DESDecrypt(GlobalSetting.AppConfigGet("RemoteSQLServerPWD"),depkey);

                    string connString = "server=" + serverUri;
                    connString += ";User Id=" + user;
                    connString += ";pwd=" + pwd ;
                    connString += ";database=";

                    ConnString = connString;
                }
                return ConnString;
            }
        }

        public string DatabaseName
        {
            get{return database;}
            set{database = value;}
        }

		#region 一般执行方法

		public int RunProc(string procName)
		{
			SqlCommand cmd = CreateCommand(procName,null);
			cmd.ExecuteNonQuery();
			Close();
			// Reading the return value after Close works because return parameters are filled once
			// ExecuteNonQuery finishes.
			return (int)cmd.Parameters["ReturnValue"].Value;
		}

		public int RunProc(string procName,SqlParameter[] prams)
		{
			SqlCommand cmd = CreateCommand(procName,prams);
			cmd.ExecuteNonQuery();
			Close();
			return (int)cmd.Parameters["ReturnValue"].Value;
		}

		public void RunProc(string procName, out SqlDataReader dataReader  )
		{
			SqlCommand cmd = CreateCommand(procName, null);
			// The connection closes when the caller closes the reader.
			dataReader =cmd.ExecuteReader( CommandBehavior.CloseConnection);
		}

		public void RunCommand(string command, out SqlDataReader dataReader  )
		{
			Open();
			SqlCommand cmd = new SqlCommand(command,con); 
			cmd.CommandType = CommandType.Text ;
			dataReader = cmd.ExecuteReader( CommandBehavior.CloseConnection );
		}

		public void RunCommand(string command, SqlParameter[] prams, out SqlDataReader dataReader)
		{
			Open();
			SqlCommand cmd = new SqlCommand(command,con);
			cmd.CommandType = CommandType.Text ;

			if(prams!=null)
			{
				foreach(SqlParameter parameter in prams)
					cmd.Parameters.Add(parameter);
			}

			dataReader = cmd.ExecuteReader( CommandBehavior.CloseConnection );
		}

		/// <summary>
		/// Returns the affected-row count and leaves the connection open; the caller must Close or
		/// Dispose.
		/// </summary>
		public int RunCommand(string command)
		{
			Open();
			SqlCommand cmd = new SqlCommand(command,con); 
			cmd.CommandType = CommandType.Text ;
			return cmd.ExecuteNonQuery() ;
		}

		public void RunProc(string procName,SqlParameter[] prams, out SqlDataReader dataReader  )
		{
			SqlCommand cmd = CreateCommand(procName,prams);
			dataReader = cmd.ExecuteReader( CommandBehavior.CloseConnection);
		}


		private SqlCommand CreateCommand(string procName,SqlParameter[] prams)
		{
			Open();
			SqlCommand cmd = new SqlCommand(procName,con);
			cmd.CommandType = CommandType.StoredProcedure;

			if(prams!=null)
			{
				foreach(SqlParameter parameter in prams)
					cmd.Parameters.Add(parameter);
			}

			// Every procedure call gets a ReturnValue parameter, which the int-returning RunProc
			// overloads read back by that name.
			cmd.Parameters.Add(
				new SqlParameter("ReturnValue",SqlDbType.Int,4,
				ParameterDirection.ReturnValue,false,0,0,string.Empty,DataRowVersion.Default,null));

			return cmd;
		}

		/// <summary>
		/// Creates and opens a connection only when con is null. Open does nothing after Close;
		/// only Dispose clears con so the next Open builds a new connection.
		/// </summary>
		private void Open()
		{
			if(con==null)
			{
				con = new SqlConnection(connString+database);
				 con.Open(); 
			}
		}

		public void Close()
		{
			if(con!=null)
				con.Close();
		}

		public void Dispose()
		{
			if(con!=null)
			{
				con.Dispose();
				con = null;
			}
		}

		#endregion	

		public SqlParameter MakeInParam(string ParamName,SqlDbType DbType,int Size, object Value)
		{
			return MakeParam(ParamName,DbType,Size,ParameterDirection.Input,Value);
		}

		public SqlParameter MakeOutParam(string ParamName,SqlDbType DbType,int Size)
		{
			return MakeParam(ParamName,DbType,Size,ParameterDirection.Output,null);
		}

		public SqlParameter MakeParam(string ParamName,SqlDbType DbType,int Size,ParameterDirection Direction,object Value)
		{
			SqlParameter param;

			// A size of 0 or less uses the constructor without a size.
			if(Size > 0)
				param = new SqlParameter(ParamName,DbType,Size);
			else
				param = new SqlParameter(ParamName,DbType);

			param.Direction = Direction;
			// Output parameters with a null value keep Value unset; input values, including null,
			// are always assigned.
			if(Direction!=ParameterDirection.Output || Value !=null )
			{
				param.Value = Value;
			}

			return param;
		}
	}
}
