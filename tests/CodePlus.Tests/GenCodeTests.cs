/*
 * Checks GenCode's text generators: stored procedures, data-access classes, ASP.NET page snippets,
 * a null-replacement script and control prefixes. The class generators come in two styles, chosen
 * by a version number of 1 or 2, with an optional parameter-cache flag. Every generator reads a
 * CheckedListBox whose items are DBColumn objects, where ticked items are the key columns and
 * unticked ones are the data columns. Columns builds that list, and DBManageTests reuses it.
 * Expected text uses \n line endings and tab indentation exactly.
 */
using System.Collections;
using System.Windows.Forms;
using RALLANOR.CodePlus;
using Xunit;

namespace CodePlus.Tests
{
    /// <summary>GenCode's generators, on a CheckedListBox filled as the main window fills it.</summary>
    public class GenCodeTests
    {
        private readonly GenCode gen = new GenCode();

        /// <summary>Columns Id (key, checked), user_name, Price, Memo of table T.</summary>
        internal static CheckedListBox Columns(params int[] keys)
        {
            // Four columns of table T. An empty CHName makes the page generator fall back to the
            // raw column name, as the user_name label shows.
            ArrayList cols = new ArrayList();
            cols.Add(new DBColumn { Name = "Id", Type = "int", Length = 4, CHName = "编号", DefaultValue = "" });
            cols.Add(new DBColumn { Name = "user_name", Type = "varchar", Length = 50, IsNullAble = true, CHName = "", DefaultValue = "" });
            cols.Add(new DBColumn { Name = "Price", Type = "decimal", Length = 9, Xprec = 18, Xscale = 2, CHName = "价格", DefaultValue = "(0)" });
            cols.Add(new DBColumn { Name = "Memo", Type = "text", Length = 16, IsNullAble = true, CHName = "", DefaultValue = "" });
            return Columns(cols, keys);
        }

        /// <summary>
        /// keys are item indexes to tick. The list is placed on a Form so its data binding has a
        /// context and the items exist before SetItemChecked; an index past the end throws.
        /// </summary>
        internal static CheckedListBox Columns(ArrayList cols, params int[] keys)
        {
            Form form = new Form();
            CheckedListBox list = new CheckedListBox();
            form.Controls.Add(list);
            // DisplayMember shows each column's name, while each item stays the DBColumn object
            // the generators read.
            list.DataSource = cols;
            list.DisplayMember = "Name";
            foreach (int k in keys)
                list.SetItemChecked(k, true);
            return list;
        }

        [Fact]
        public void Procedures_TakeTheirParametersFromKeysAndDataColumns()
        {
            CheckedListBox list = Columns(0);
            // The third argument is the readable table name, which only appears in the header
            // comment.
            string insert = gen.GenProcInsert(list, "T", "商品");
            Assert.Contains("--用途：为商品添加新数据", insert);
            // Id is ticked, so it is left out of the insert. Sizes come from the column:
            // varchar(50) uses Length, decimal(18,2) uses Xprec and Xscale, and text gets no size.
            Assert.Contains("CREATE PROCEDURE dbo.T_Create\n@user_name varchar(50),\n@Price decimal(18,2),\n@Memo text\nAS\nbegin tran\n", insert);
            Assert.Contains("insert into T (user_name,Price,Memo) values(@user_name,@Price,@Memo)\nif @@error!=0", insert);
            Assert.DoesNotContain("@Id", insert);
            // Update lists the key parameters first, then the data columns.
            Assert.Contains("CREATE PROCEDURE dbo.T_Update\n@Id int,\n@user_name varchar(50),", gen.GenProcUpdate(list, "T", "商品"));
            Assert.Contains("update T set user_name=@user_name,Price=@Price,Memo=@Memo where Id=@Id", gen.GenProcUpdate(list, "T", "商品"));
            // Delete, select and exists take only the key columns, and the procedure names end in
            // By plus the key name, for example T_DeleteById and T_CheckExistOfId.
            Assert.Contains("CREATE PROCEDURE dbo.T_DeleteById\n@Id int\nAS\nbegin tran\ndelete from T where Id=@Id", gen.GenProcDelete(list, "T", "商品"));
            Assert.Contains("CREATE PROCEDURE dbo.T_SelectInfoById\n@Id int\nAS\nselect * from T where Id=@Id", gen.GenProcSelect(list, "T", "商品"));
            Assert.EndsWith("select * from T where Id=@Id for xml auto", gen.GenProcSelectXML(list, "T", "商品"));
            Assert.EndsWith("CREATE PROCEDURE dbo.T_CheckExistOfId\n@Id int\nAS\nselect case when exists (select 1 from T where Id=@Id) then 1 else 0 end", gen.GenProcExist(list, "T", "商品"));
        }

        [Fact]
        public void ClassCodeVersion1_UsesAnInstanceDatabaseAndTheClassName()
        {
            CheckedListBox list = Columns(0);
            // user_name becomes the field m_userName and the property UserName. The underscore is
            // dropped and the next word is capitalised. CHName follows a field after a tab and
            // fills the property's summary.
            string props = gen.GenClassProperty(list);
            Assert.Contains("private Int32 m_Id;\t//编号", props);
            Assert.Contains("private String m_userName;", props);
            Assert.Contains("///价格\n\t///</summary>\n\tpublic System.Decimal Price", props);
            Assert.Contains("public String UserName\n\t{\n\t\tget { return m_userName;}", props);
            // In version 1 the constructor belongs to the class named by the third argument and
            // sets the key field.
            Assert.Equal("\n\tpublic TDal(Int32 id)\n\t{\n\t\tthis.m_Id = id;\n\t}", gen.GenClassConstructor(list, "TDal", "My.Model.TInfo", 1));
            // Version 1 takes the data columns as camel-cased arguments and creates a Database
            // instance per call.
            string create = gen.GenClassMethodCreate(list, "T", "TDal", "", "My.Model.TInfo", 1, false);
            Assert.Contains("public bool Create(String userName,System.Decimal price,String memo)", create);
            Assert.Contains("Database data = new Database();", create);
            // Text parameters get size 0, as the RunSQL test above also passes.
            Assert.Contains("data.MakeInParam(\"@Memo\",System.Data.SqlDbType.Text,0,memo)", create);
            Assert.Contains("public SqlDataReader SelectById(Int32 id)", gen.GenClassMethodSelect(list, "T", "TDal", "", 1, false));
            // Version 1 has no DataSet method, so the generator emits only a comment line instead
            // of a method.
            Assert.Equal("//SelectToDataSet方法只在Database.cs为V2.0中受支持。", gen.GenClassMethodSelectToDataSet(list, "T", "TDal", "", 1, false).Trim());
            // Non-string fields are parsed back from the reader value's ToString.
            Assert.Contains("this.m_Price = System.Decimal.Parse(reader[\"Price\"].ToString());", gen.GenClassMethodInit(list, "T", "TDal", "", "My.Model.TInfo", 1, false));
        }

        [Fact]
        public void ClassCode_NationalBinaryAndRowversionColumns_GetTypesAndReadsThatCompile()
        {
            // These types need special mapping. nchar and ntext map to NChar and NText. image and
            // timestamp become System.Byte[] and are read with as instead of Parse. A nullable int
            // gets a DBNull check.
            ArrayList cols = new ArrayList();
            cols.Add(new DBColumn { Name = "Id", Type = "int", Length = 4 });
            cols.Add(new DBColumn { Name = "Title", Type = "nchar", Length = 20 });
            cols.Add(new DBColumn { Name = "Body", Type = "ntext", Length = 16, IsNullAble = true });
            cols.Add(new DBColumn { Name = "Photo", Type = "image", Length = 16, IsNullAble = true });
            cols.Add(new DBColumn { Name = "Ver", Type = "timestamp", Length = 8 });
            cols.Add(new DBColumn { Name = "Hits", Type = "int", Length = 4, IsNullAble = true });
            CheckedListBox list = Columns(cols, 0);
            string create = gen.GenClassMethodCreate(list, "T", "TDal", "", "My.Model.TInfo", 1, false);
            Assert.Contains("data.MakeInParam(\"@Title\",System.Data.SqlDbType.NChar,20,title)", create);
            Assert.Contains("data.MakeInParam(\"@Body\",System.Data.SqlDbType.NText,0,body)", create);
            // A timestamp column becomes a byte-array argument.
            Assert.Contains("System.Byte[] ver", create);
            string init = gen.GenClassMethodInit(list, "T", "TDal", "", "My.Model.TInfo", 1, false);
            Assert.Contains("this.m_Photo = reader[\"Photo\"] as System.Byte[];", init);
            Assert.Contains("this.m_Ver = reader[\"Ver\"] as System.Byte[];", init);
            string select = gen.GenClassMethodSelectToArrayList(list, "T", "TDal", "", "My.Model.TInfo", 1, false);
            // A nullable numeric column keeps the field's current value on DBNull instead of
            // parsing an empty string.
            Assert.Contains("tDal.m_Hits = reader[\"Hits\"]==System.DBNull.Value?tDal.m_Hits:Int32.Parse(", select);
            Assert.Contains("tDal.m_Ver = reader[\"Ver\"] as System.Byte[];", select);
            // Version 2 assigns into the model object rather than into the data class's fields.
            Assert.Contains("tInfo.Photo = reader[\"Photo\"] as System.Byte[];", gen.GenClassMethodSelectToArrayList(list, "T", "TDal", "", "My.Model.TInfo", 2, false));
            Assert.Contains("tInfo.Ver = reader[\"Ver\"] as System.Byte[];", gen.GenClassMethodInit(list, "T", "TDal", "", "My.Model.TInfo", 2, false));
        }

        [Fact]
        public void ClassCodeVersion2_UsesTheStaticDatabaseAndTheModelClass()
        {
            CheckedListBox list = Columns(0);
            // In version 2 the constructor belongs to TInfo, the last segment of the model type
            // name.
            Assert.StartsWith("\n\tpublic TInfo(Int32 id)", gen.GenClassConstructor(list, "TDal", "My.Model.TInfo", 2));
            string create = gen.GenClassMethodCreate(list, "T", "TDal", "", "My.Model.TInfo", 2, false);
            // Version 2 methods take the model object, read its properties, and call static
            // Database members.
            Assert.Contains("public bool Create(My.Model.TInfo tInfo)", create);
            Assert.Contains("Database.MakeInParam(\"@user_name\",System.Data.SqlDbType.VarChar,50,tInfo.UserName)", create);
            // With the cache flag false, no ParamsCache code is emitted.
            Assert.DoesNotContain("ParamsCache", create);
            Assert.Contains("public bool Update(My.Model.TInfo tInfo)", gen.GenClassMethodModify(list, "T", "TDal", "", "My.Model.TInfo", 2, false));
            Assert.Contains("Database.RunProc(\"T_SelectInfoById\",prams,out ds);", gen.GenClassMethodSelectToDataSet(list, "T", "TDal", "", 2, false));
            Assert.Contains("Database.RunProc(\"T_SelectXMLInfoById\",prams,out xmlReader);", gen.GenClassMethodSelectToXmlReader(list, "T", "TDal", "", 2, false));
            Assert.Contains("tInfo.UserName = reader[\"user_name\"].ToString();", gen.GenClassMethodSelectToArrayList(list, "T", "TDal", "", "My.Model.TInfo", 2, false));
            Assert.Contains("Database.RunProc(\"T_CheckExistOfId\",prams,out reval);", gen.GenClassMethodIsExist(list, "T", "TDal", "", 2, false));
        }

        [Fact]
        public void ClassCodeVersion2WithCache_ReusesTheCachedParameterSet()
        {
            CheckedListBox list = Columns(0);
            // With the cache flag true, the method first asks ParamsCache for the procedure's
            // parameters and fills them in key-then-data order with AssignParameterValues.
            // Otherwise it builds the four-element array and caches it.
            string update = gen.GenClassMethodModify(list, "T", "TDal", "", "My.Model.TInfo", 2, true);
            Assert.Contains("if(ParamsCache.GetCachedParameterSet(Database.ConnectionString,\"T_Update\",out prams))", update);
            Assert.Contains("Database.AssignParameterValues(prams,tInfo.Id,tInfo.UserName,tInfo.Price,tInfo.Memo);", update);
            Assert.Contains("prams = new SqlParameter[4]{", update);
            Assert.Contains("ParamsCache.CacheParameterSet(Database.ConnectionString,\"T_Update\",prams);", update);
            Assert.Contains("ParamsCache.CacheParameterSet(Database.ConnectionString,\"T_DeleteById\",prams);", gen.GenClassMethodDelete(list, "T", "TDal", "", 2, true));
            // Init's cached path assigns only the key value.
            Assert.Contains("Database.AssignParameterValues(prams,id);", gen.GenClassMethodInit(list, "T", "TDal", "", "My.Model.TInfo", 2, true));
        }

        [Fact]
        public void PageCode_BindsTheDataColumnsToPrefixedControls()
        {
            CheckedListBox list = Columns(0);
            // Page code skips key columns and names controls by prefix plus property name, for
            // example txtPrice and lblMemo.
            string source = gen.GenPresRWDataSource(list, "My.Model.TInfo");
            Assert.Contains("tInfo.Price = System.Decimal.Parse(this.txtPrice.Text);", source);
            Assert.Contains("this.lblMemo.Text = ((My.Model.TInfo)value).Memo;", source);
            Assert.DoesNotContain("txtId", source);
            Assert.Contains("this.txtPrice.Text = tInfo.Price.ToString();", gen.GenPresSetValue(list, "My.Model.TInfo"));
            string page = gen.GenPresDataAccessPage(list, "My.Model.TInfo");
            Assert.Contains("My.Model.TInfo的数据显示与处理片断", page);
            Assert.Contains("价格：<br><asp:TextBox ID=txtPrice runat=server", page);
            Assert.Contains("this.txtUserName.Text", source);
            // Without a CHName the label uses the raw column name, while the control id still uses
            // the property name UserName.
            Assert.Contains("user_name：<br><asp:TextBox id=txtUserName runat=server width=168px></asp:TextBox><asp:Label id=lblUserName ", page);
            // Text columns get a multi-line box.
            Assert.Contains("<asp:TextBox id=txtMemo TextMode=MultiLine", page);
        }

        [Fact]
        public void ReplaceAllColumnsNull_UsesZeroForNumbersAndEmptyTextOtherwise()
        {
            // Every column gets a statement, key or not. int and decimal default to 0 and the
            // string types to empty text, and each statement is followed by a go line.
            Assert.Equal("update T set Id=ISNULL(Id,0) where Id is null\ngo\n"
                + "update T set user_name=ISNULL(user_name,'') where user_name is null\ngo\n"
                + "update T set Price=ISNULL(Price,0) where Price is null\ngo\n"
                + "update T set Memo=ISNULL(Memo,'') where Memo is null\ngo\n", gen.ReplaceAllColumnsNull(Columns(), "T"));
        }

        [Fact]
        public void ControlsPrefix_MatchesExactNamesAndFallsBackToCc()
        {
            // The match is on the exact, case-sensitive type name, so textbox falls back to cc.
            Assert.Equal("txt", gen.GetControlsPrefix("TextBox"));
            Assert.Equal("ddl", gen.GetControlsPrefix("Dropdownlist"));
            Assert.Equal("cc", gen.GetControlsPrefix("textbox"));
        }
    }
}
