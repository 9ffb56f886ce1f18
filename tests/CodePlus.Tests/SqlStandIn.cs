/*
 * Writes the database server settings into the app's config file and gives tests a raw SqlClient
 * path that bypasses DBManage. Configure writes the settings once per process under a lock. It
 * then opens and closes one DBManage reader so the new settings are used before any test runs.
 */
using System.Data.SqlClient;
using RALLANOR.CodePlus;
using Xunit;

namespace CodePlus.Tests
{
    /// <summary>
    /// Points CodePlus.exe.config at the SQL Server stand-in that test.sh starts (127.0.0.1,14330,
    /// with the shop database), as the Settings dialog saves it, before Database caches it.
    /// </summary>
    public class SqlStandIn
    {
        public const string Server = "127.0.0.1,14330", User = "sa", Password = "CodePlus#2004";
        private static bool configured;

        public static void Configure()
        {
            lock (typeof(SqlStandIn))
            {
                if (configured) return;
                GlobalSetting.CreateAppConfigFile();
                // The DES key is the first eight characters of the MD5 of the server string, and
                // both the user name and the password are stored encrypted with it.
                string key = GlobalSetting.MD5(Server).Substring(0, 8);
                GlobalSetting.AppConfigSet("LinkLocalSQLServer", "false");
                GlobalSetting.AppConfigSet("RemoteSQLServerUri", Server);
                GlobalSetting.AppConfigSet("RemoteSQLServerUser", GlobalSetting.DESEncrypt(User, key));
                GlobalSetting.AppConfigSet("RemoteSQLServerPWD", GlobalSetting.DESEncrypt(Password, key));
                // The first database list proves the connection works. configured is set only
                // after it succeeds, so an exception here lets the next test try again.
                new DBManage().GetDataBaseList().Close();
                configured = true;
            }
        }

        public static string ConnectionString(string db)
        {
            return "server=" + Server + ";User Id=" + User + ";pwd=" + Password + ";database=" + db;
        }

        /// <summary>Runs a batch of SQL straight through SqlClient.</summary>
        public static int Exec(string db, string sql)
        {
            using (SqlConnection con = new SqlConnection(ConnectionString(db)))
            {
                con.Open();
                // Returns the rows affected; the using block closes the connection.
                return new SqlCommand(sql, con).ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Tests in this collection share the config file and run one at a time.
    /// </summary>
    [CollectionDefinition("CodePlus.exe.config", DisableParallelization = true)]
    public class ConfigCollection { }
}
