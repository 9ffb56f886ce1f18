/*
 * Runs stored procedures over a new SqlConnection for each call, built from the ConnectionString
 * entry in the calling program's appSettings. CreateCommand opens that connection, adds the
 * caller's parameters and then a ReturnValue parameter, and each RunProc overload executes the
 * command as a reader, a non-query or a scalar. The non-query and scalar overloads close the
 * connection in finally. The reader overloads pass the connection to the reader through
 * CloseConnection, so the caller must close the reader.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace RallaNor.DataAccess
{
	/// <summary>
	/// 静态数据访问类(V2.0)：连接字符串取自调用程序配置文件appSettings的ConnectionString
	/// </summary>
	public class Database
	{
		public static string ConnectionString
		{
			get{return ConfigurationManager.AppSettings["ConnectionString"];}
		}

		#region 一般执行方法

		public static void RunProc(string procName, out SqlDataReader dataReader)
		{
			SqlCommand cmd = CreateCommand(procName, null);
			dataReader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
		}

		public static int RunProc(string procName, SqlParameter[] prams)
		{
			SqlCommand cmd = CreateCommand(procName, prams);
			try
			{
				cmd.ExecuteNonQuery();
				// Reads the procedure's RETURN status from the ReturnValue parameter that
				// CreateCommand appends; its value is set once ExecuteNonQuery completes.
				return (int)cmd.Parameters["ReturnValue"].Value;
			}
			finally
			{
				// Clearing detaches the caller's SqlParameter objects so they can be added to
				// another command, since a parameter can belong to only one collection.
				cmd.Parameters.Clear();
				cmd.Connection.Close();
			}
		}

		public static void RunProc(string procName, SqlParameter[] prams, out SqlDataReader dataReader)
		{
			SqlCommand cmd = CreateCommand(procName, prams);
			dataReader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
			cmd.Parameters.Clear();
		}

		public static void RunProc(string procName, SqlParameter[] prams, out object value)
		{
			SqlCommand cmd = CreateCommand(procName, prams);
			try
			{
				value = cmd.ExecuteScalar();
			}
			finally
			{
				cmd.Parameters.Clear();
				cmd.Connection.Close();
			}
		}

		private static SqlCommand CreateCommand(string procName, SqlParameter[] prams)
		{
			SqlConnection con = new SqlConnection(ConnectionString);
			con.Open();
			SqlCommand cmd = new SqlCommand(procName, con);
			cmd.CommandType = CommandType.StoredProcedure;

			if (prams != null)
			{
				foreach (SqlParameter parameter in prams)
					cmd.Parameters.Add(parameter);
			}

			cmd.Parameters.Add(
				new SqlParameter("ReturnValue", SqlDbType.Int, 4,
				ParameterDirection.ReturnValue, false, 0, 0, string.Empty, DataRowVersion.Default, null));

			return cmd;
		}

		#endregion

		public static SqlParameter MakeInParam(string ParamName, SqlDbType DbType, int Size, object Value)
		{
			SqlParameter param;

			if (Size > 0)
				param = new SqlParameter(ParamName, DbType, Size);
			else
				param = new SqlParameter(ParamName, DbType);

			param.Direction = ParameterDirection.Input;
			param.Value = Value;

			return param;
		}

		/// <summary>
		/// 按顺序给参数赋值
		/// </summary>
		public static void AssignParameterValues(SqlParameter[] commandParameters, params object[] parameterValues)
		{
			// Values are assigned by position. parameterValues needs at least as many entries as
			// commandParameters, and any extra entries are ignored.
			for (int i = 0; i < commandParameters.Length; i++)
			{
				commandParameters[i].Value = parameterValues[i];
			}
		}
	}
}
