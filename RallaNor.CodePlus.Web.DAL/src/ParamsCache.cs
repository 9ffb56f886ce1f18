/*
 * Caches stored-procedure parameter arrays for the whole process in a synchronized Hashtable,
 * keyed by the connection string, a colon and the procedure name. Both storing and reading clone
 * every parameter. Because of this, callers never hold SqlParameter objects that the cache or
 * another caller also holds, and each caller can add them to its own command.
 */
using System;
using System.Collections;
using System.Data.SqlClient;

namespace RallaNor.DataAccess
{
	/// <summary>
	/// 存储过程参数缓存：以连接字符串和存储过程名为键，取出的是副本
	/// </summary>
	public class ParamsCache
	{
		private static Hashtable paramCache = Hashtable.Synchronized(new Hashtable());

		public static void CacheParameterSet(string connectionString, string procName, SqlParameter[] commandParameters)
		{
			paramCache[connectionString + ":" + procName] = CloneParameters(commandParameters);
		}

		public static bool GetCachedParameterSet(string connectionString, string procName, out SqlParameter[] commandParameters)
		{
			SqlParameter[] cachedParameters = (SqlParameter[])paramCache[connectionString + ":" + procName];
			// A miss returns false and sets the array to null.
			commandParameters = cachedParameters == null ? null : CloneParameters(cachedParameters);
			return cachedParameters != null;
		}

		private static SqlParameter[] CloneParameters(SqlParameter[] originalParameters)
		{
			SqlParameter[] clonedParameters = new SqlParameter[originalParameters.Length];
			for (int i = 0; i < originalParameters.Length; i++)
			{
				clonedParameters[i] = (SqlParameter)((ICloneable)originalParameters[i]).Clone();
			}
			return clonedParameters;
		}
	}
}
