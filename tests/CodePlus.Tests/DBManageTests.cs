/*
 * Exercises DBManage's catalogue queries, column reading and SQL execution, plus Database running
 * a generated procedure, all against the server that SqlStandIn configures, and finally a raw
 * login check. The constructor calls SqlStandIn.Configure before any test uses DBManage. The
 * collection attribute keeps these tests from running alongside the others that share the config
 * file. Tests that add objects to shop create them through SqlStandIn.Exec and drop them again, so
 * the fixed schema the other assertions rely on stays the same: Goods, Orders and the GoodsOrders
 * view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using RALLANOR.CodePlus;
using Xunit;

namespace CodePlus.Tests
{
    /// <summary>DBManage and 001's Database through the SQL Server stand-in.</summary>
    [Collection("CodePlus.exe.config")]
    public class DBManageTests
    {
        /// <summary>
        /// xUnit builds a new instance for each fact, so each test gets its own DBManage, and the
        /// constructor's Configure call runs before it.
        /// </summary>
        private readonly DBManage manage = new DBManage();

        public DBManageTests()
        {
            SqlStandIn.Configure();
        }

        /// <summary>
        /// Drains a reader into one column's values and then closes it, so no reader from a
        /// catalogue call stays open between assertions.
        /// </summary>
        private static List<string> Names(SqlDataReader reader, string column)
        {
            List<string> list = new List<string>();
            while (reader.Read())
                list.Add(reader[column].ToString());
            reader.Close();
            return list;
        }

        [Fact]
        public void Lists_DatabasesTablesViewsAndProcedures()
        {
            Assert.Contains("shop", Names(manage.GetDataBaseList(), "DATABASE_NAME"));
            Assert.Contains("master", Names(manage.GetDataBaseList(), "DATABASE_NAME"));
            // The procedure is added before the lists are read, so the test can check that it
            // shows up only in GetDBProcList and never among the tables.
            SqlStandIn.Exec("shop", "create procedure Goods_ListAll as select * from Goods");
            List<string> tables = Names(manage.GetTableList("shop"), "name");
            // Goods must be listed, and listed ahead of Orders.
            Assert.True(tables.IndexOf("Goods") >= 0 && tables.IndexOf("Goods") < tables.IndexOf("Orders"));
            Assert.DoesNotContain("GoodsOrders", tables);
            Assert.DoesNotContain("Goods_ListAll", tables);
            // The view list must hold exactly the one view in shop, in contrast to the table list,
            // which excludes it.
            Assert.Equal(new[] { "GoodsOrders" }, Names(manage.GetDBViewList("shop"), "name"));
            Assert.Contains("Goods_ListAll", Names(manage.GetDBProcList("shop"), "name"));
            Assert.DoesNotContain("Goods", Names(manage.GetDBProcList("shop"), "name"));
            SqlStandIn.Exec("shop", "drop procedure Goods_ListAll");
        }

        [Fact]
        public void GetColumns_OfATable()
        {
            ArrayList cols = manage.GetColumns("shop", "Goods");
            // Goods has seven columns, returned in table order.
            Assert.Equal(7, cols.Count);
            DBColumn id = (DBColumn)cols[0], name = (DBColumn)cols[1], price = (DBColumn)cols[2], stock = (DBColumn)cols[3];
            DBColumn onSale = (DBColumn)cols[4], memo = (DBColumn)cols[5], addTime = (DBColumn)cols[6];
            // For the int key: Length is its 4-byte storage size, precision is 10 and scale is 0.
            // DefaultValue is an empty string when no default is declared. CHName comes from the
            // column's description.
            Assert.Equal(new object[] { "Id", "int", 4, false, 10, 0, "", "商品编号" }, new object[] { id.Name, id.Type, id.Length, id.IsNullAble, id.Xprec, id.Xscale, id.DefaultValue, id.CHName });
            Assert.Equal(new object[] { "varchar", 50, false, "商品名称" }, new object[] { name.Type, name.Length, name.IsNullAble, name.CHName });
            // For decimal(18,2), Length is the 9-byte storage size while Xprec and Xscale carry 18
            // and 2. Defaults come back in the parenthesised form, for example (0).
            Assert.Equal(new object[] { "decimal", 9, true, 18, 2, "(0)", "价格" }, new object[] { price.Type, price.Length, price.IsNullAble, price.Xprec, price.Xscale, price.DefaultValue, price.CHName });
            // A column without a description gets an empty CHName, not null.
            Assert.Equal(new object[] { "smallint", 2, true, "" }, new object[] { stock.Type, stock.Length, stock.IsNullAble, stock.CHName });
            Assert.Equal(new object[] { "bit", "(1)" }, new object[] { onSale.Type, onSale.DefaultValue });
            // A text column reports 16 as its length, not the length of its contents.
            Assert.Equal(new object[] { "text", 16 }, new object[] { memo.Type, memo.Length });
            Assert.Equal(new object[] { "datetime", "(getdate())" }, new object[] { addTime.Type, addTime.DefaultValue });
        }

        [Fact]
        public void GetColumns_OfAView_TakesDescriptionsFromTheSourceTable()
        {
            ArrayList cols = manage.GetColumns("shop", "GoodsOrders");
            Assert.Equal(new[] { "Id", "GoodsName", "Amount" }, new[] { ((DBColumn)cols[0]).Name, ((DBColumn)cols[1]).Name, ((DBColumn)cols[2]).Name });
            Assert.Equal("varchar", ((DBColumn)cols[1]).Type);
            // GoodsName is an alias in the view, yet its CHName matches Goods.Name's description,
            // so GetColumns follows view columns back to their source table.
            Assert.Equal("商品名称", ((DBColumn)cols[1]).CHName);
            Assert.Equal("数量", ((DBColumn)cols[2]).CHName);
            // GetProcSource also returns a view's definition. A leading sample-database comment is
            // stripped before the CREATE VIEW header is checked.
            Assert.StartsWith("CREATE VIEW dbo.GoodsOrders", manage.GetProcSource("shop", "GoodsOrders").Replace("-- Sample database", "").TrimStart());

            // A second view, written in lower case with an alias, must still resolve to the source
            // column's description.
            SqlStandIn.Exec("shop", "create view dbo.GoodsLower as select dbo.Goods.Id, dbo.Goods.Name as GoodsName from dbo.Goods");
            cols = manage.GetColumns("shop", "GoodsLower");
            // The view is dropped before the assertion, so a failing check does not leave it
            // behind.
            SqlStandIn.Exec("shop", "drop view dbo.GoodsLower");
            Assert.Equal("商品名称", ((DBColumn)cols[1]).CHName);
        }

        [Fact]
        public void GetColumns_PastFifteenColumns_GivesNull()
        {
            // Builds c1 plus c2 to c16, sixteen columns in all. At that width GetColumns returns
            // null instead of a list.
            string cols = "c1 int";
            for (int i = 2; i <= 16; i++)
                cols += ", c" + i + " varchar(10)";
            SqlStandIn.Exec("shop", "create table Wide16 (" + cols + ")");
            Assert.Null(manage.GetColumns("shop", "Wide16"));
            SqlStandIn.Exec("shop", "drop table Wide16");
        }

        [Fact]
        public void RunSQL_CreatesAGeneratedProcedure_ThatDatabaseRuns()
        {
            // Index 0 (Id) is ticked as the key, so the insert takes its parameters from the other
            // three columns.
            System.Windows.Forms.CheckedListBox list = GenCodeTests.Columns(0);
            SqlStandIn.Exec("shop", "create table T (Id int identity(1,1) primary key, user_name varchar(50), Price decimal(18,2), Memo text)");
            Assert.True(manage.RunSQL(new GenCode().GenProcInsert(list, "T", "测试"), "shop"));
            Assert.True(manage.RunSQL(new GenCode().GenProcExist(list, "T", "测试"), "shop"));
            // A batch that fails makes RunSQL return false rather than throw.
            Assert.False(manage.RunSQL("create procedur broken as", "shop"));
            Assert.Contains("T_Create", Names(manage.GetDBProcList("shop"), "name"));
            // The stored procedure text inserts every data column but leaves out the identity key
            // Id.
            Assert.Contains("insert into T (user_name,Price,Memo) values(@user_name,@Price,@Memo)", manage.GetProcSource("shop", "T_Create"));

            Database data = new Database();
            data.DatabaseName = "shop";
            // The sizes follow what the generated classes pass: 9 for the decimal's storage size
            // and 0 for text. The 5000-character text value must still arrive whole.
            SqlParameter[] prams = {
                data.MakeInParam("@user_name", SqlDbType.VarChar, 50, "李四"),
                data.MakeInParam("@Price", SqlDbType.Decimal, 9, 12.5m),
                data.MakeInParam("@Memo", SqlDbType.Text, 0, new string('x', 5000))
            };
            // RunProc must give 0 for this successful insert.
            Assert.Equal(0, data.RunProc("T_Create", prams));
            data.Dispose();

            SqlDataReader reader;
            // This overload hands back an open reader through its out parameter, and the caller
            // closes it below. The found column repeats T_CheckExistOfId's exists test against the
            // first identity value, 1.
            manage.RunSQL("select user_name, Price, Memo, case when exists (select 1 from T where Id=1) then 1 else 0 end as found from T", "shop", out reader);
            Assert.True(reader.Read());
            Assert.Equal("李四", reader["user_name"]);
            Assert.Equal(12.5m, reader["Price"]);
            Assert.Equal(5000, reader["Memo"].ToString().Length);
            Assert.Equal(1, reader["found"]);
            reader.Close();
            // Both procedures are dropped before the table they reference.
            SqlStandIn.Exec("shop", "drop procedure T_Create\ngo\ndrop procedure T_CheckExistOfId\ngo\ndrop table T");
        }

        /// <summary>Client connections to the stand-in's port 14330 (37FA) that are established (01).</summary>
        private static int ConnectionsToStandIn()
        {
            int n = 0;
            foreach (string line in System.IO.File.ReadAllLines("/proc/net/tcp"))
                if (line.Contains(":37FA 01 "))
                    n++;
            return n;
        }

        [Fact]
        public void RunSQL_ReleasesItsConnection()
        {
            // Counts established connections, runs 20 updates, then allows at most one more
            // connection than before. A pooled connection may stay open, but keeping one
            // connection per call (+20) falls outside the range.
            int before = ConnectionsToStandIn();
            for (int i = 0; i < 20; i++)
                Assert.True(manage.RunSQL("update Goods set Stock=Stock where Id=1", "shop"));
            Assert.InRange(ConnectionsToStandIn() - before, -20, 1);
        }

        [Fact]
        public void Login_WithAWrongPassword_IsRefused()
        {
            // Goes around DBManage with a raw SqlConnection whose password is swapped, checking
            // that the server refuses the sa login and names it in the exception.
            SqlConnection con = new SqlConnection(SqlStandIn.ConnectionString("master").Replace(SqlStandIn.Password, "wrong"));
            SqlException e = Assert.Throws<SqlException>(() => con.Open());
            Assert.Contains("Login failed for user 'sa'", e.Message);
        }
    }
}
