/*
 * Drives the main Default form as a user would. It connects, picks shop and a fresh Member table,
 * ticks the key column and generates the insert procedure. It then runs that procedure and sends a
 * query through the output box. Controls are looked up by their designer names, so renaming one
 * breaks the test, and everything the test creates is dropped at the end.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading;
using System.Windows.Forms;
using RALLANOR.CodePlus;
using Xunit;

namespace CodePlus.Tests
{
    /// <summary>The main window's own path, through the SQL Server stand-in.</summary>
    [Collection("CodePlus.exe.config")]
    public class DefaultTests
    {
        public DefaultTests()
        {
            SqlStandIn.Configure();
        }

        /// <summary>
        /// Searches the whole control tree and takes the first match. An unknown name yields an
        /// empty array, and indexing it throws IndexOutOfRangeException.
        /// </summary>
        private static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        [Fact]
        public void ChooseATable_GenerateTheInsertProcedure_RunIt_FindItListed()
        {
            SqlStandIn.Exec("shop", "create table Member (Id int identity(1,1) primary key, NickName varchar(20) not null, Score int default 0)");
            Default form = new Default();
            form.Show();
            Find<Button>(form, "btnConnect").PerformClick();
            Find<ComboBox>(form, "cboDatabase").SelectedItem = "shop";
            Assert.True(Find<ListBox>(form, "lstTables").Items.Contains("Member"));
            Find<ListBox>(form, "lstTables").SelectedItem = "Member";
            CheckedListBox columns = Find<CheckedListBox>(form, "clbColumns");
            // Member's three columns appear as three items once the table is selected.
            Assert.Equal(3, columns.Items.Count);
            columns.SetItemChecked(0, true);
            Find<ComboBox>(form, "cboGenType").SelectedItem = "GenProcInsert";
            Find<Button>(form, "btnGen").PerformClick();
            TextBox output = Find<TextBox>(form, "txtOutput");
            // With Id ticked, the procedure takes NickName and Score. The box shows CRLF line
            // endings, unlike the plain \n in GenCode's own output.
            Assert.Contains("CREATE PROCEDURE dbo.Member_Create\r\n@NickName varchar(20),\r\n@Score int\r\nAS", output.Text);

            // RunSQL returns the worker thread that runs the batch. The test joins it, then
            // DoEvents processes pending window messages before the status bar text is read.
            Thread run = form.RunSQL();
            run.Join();
            Application.DoEvents();
            Assert.Equal("SQL执行成功!", Find<StatusBar>(form, "statusBar").Text);
            SqlDataReader reader = new DBManage().GetDBProcList("shop");
            List<string> procs = new List<string>();
            while (reader.Read())
                procs.Add(reader["name"].ToString());
            reader.Close();
            Assert.Contains("Member_Create", procs);

            output.Text = "select NickName from Member";
            Find<Button>(form, "btnQuery").PerformClick();
            // An empty result still prints the header row (column name, tab, CRLF), and the status
            // reports zero rows.
            Assert.Equal("NickName\t\r\n", output.Text);
            Assert.Equal("查询完毕，共0行", Find<StatusBar>(form, "statusBar").Text);
            form.Dispose();
            SqlStandIn.Exec("shop", "drop procedure Member_Create\ngo\ndrop table Member");
        }
    }
}
