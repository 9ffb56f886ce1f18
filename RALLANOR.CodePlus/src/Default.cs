/*
 * Connects to SQL Server through one DBManage instance, lists the server's databases, and then
 * lists the tables, views and stored procedures of the chosen database. It loads the columns of a
 * table or view into a checked list and passes that list, with the settings fields, to GenCode,
 * whose text fills the output box. The field tbName holds the object whose columns are loaded;
 * every change of database or selection clears it first, so Generate never pairs new settings with
 * stale columns. The output box also holds the SQL for RunSQL, which runs on a background thread,
 * and for RunQuery, which runs on the UI thread. Both report through SetStatusBarInfo, which can
 * be called from any thread.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Drawing;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

namespace RALLANOR.CodePlus
{
	/// <summary>
	/// CodePlus 主窗口
	/// </summary>
	public class Default:System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblDatabase;
		private System.Windows.Forms.ComboBox cboDatabase;
		private System.Windows.Forms.Button btnConnect;
		private System.Windows.Forms.Label lblTables;
		private System.Windows.Forms.ListBox lstTables;
		private System.Windows.Forms.Label lblViews;
		private System.Windows.Forms.ListBox lstViews;
		private System.Windows.Forms.Label lblProcs;
		private System.Windows.Forms.ListBox lstProcs;
		private System.Windows.Forms.Label lblColumns;
		private System.Windows.Forms.CheckedListBox clbColumns;
		private System.Windows.Forms.GroupBox gpbGenSettings;
		private System.Windows.Forms.Label lblGenType;
		private System.Windows.Forms.ComboBox cboGenType;
		private System.Windows.Forms.Button btnGen;
		private System.Windows.Forms.TextBox txtOutput;
		private System.Windows.Forms.Button btnRunSQL;
		private System.Windows.Forms.Button btnQuery;
		private System.Windows.Forms.Label lblTbInfo;
		private System.Windows.Forms.TextBox txtTbInfo;
		private System.Windows.Forms.Label lblClassName;
		private System.Windows.Forms.TextBox txtClassName;
		private System.Windows.Forms.Label lblClassInfo;
		private System.Windows.Forms.TextBox txtClassInfo;
		private System.Windows.Forms.Label lblModelClassName;
		private System.Windows.Forms.TextBox txtModelClassName;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.ComboBox cboVersion;
		private System.Windows.Forms.CheckBox chkCachePrams;
		private System.Windows.Forms.Label lblControlType;
		private System.Windows.Forms.TextBox txtControlType;
		private System.Windows.Forms.MainMenu mnuMain;
		private System.Windows.Forms.MenuItem mnuFile;
		private System.Windows.Forms.MenuItem mnuConnect;
		private System.Windows.Forms.MenuItem mnuExit;
		private System.Windows.Forms.MenuItem mnuTools;
		private System.Windows.Forms.MenuItem mnuSettings;
		private System.Windows.Forms.MenuItem mnuHelp;
		private System.Windows.Forms.MenuItem mnuAbout;
		private System.Windows.Forms.StatusBar statusBar;
		/// <summary>
		/// Used from the UI thread and also from the RunSQL worker thread.
		/// </summary>
		private DBManage dbManage = new DBManage();
		private GenCode genCode = new GenCode();
		/// <summary>
		/// Holds the table or view whose columns are in clbColumns; an empty string means none is
		/// loaded, and then Generate rejects every kind except GetControlsPrefix.
		/// </summary>
		private string tbName = string.Empty;
		/// <summary>
		/// Takes one string, so it fits both SetStatusBarInfo and RefreshLists; RunSQLThread reuses
		/// it to queue RefreshLists onto the UI thread.
		/// </summary>
		private delegate void SetStatusBarInfoHandler(string info);
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;
		public Default()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
			// cboVersion holds "1" and "2", so index 1 picks "2"; Generate adds one to the index,
			// giving version 2. Index 0 of cboGenType is GenProcInsert.
			this.cboVersion.SelectedIndex = 1;
			this.cboGenType.SelectedIndex = 0;
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.mnuMain = new System.Windows.Forms.MainMenu();
			this.mnuFile = new System.Windows.Forms.MenuItem();
			this.mnuConnect = new System.Windows.Forms.MenuItem();
			this.mnuExit = new System.Windows.Forms.MenuItem();
			this.mnuTools = new System.Windows.Forms.MenuItem();
			this.mnuSettings = new System.Windows.Forms.MenuItem();
			this.mnuHelp = new System.Windows.Forms.MenuItem();
			this.mnuAbout = new System.Windows.Forms.MenuItem();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.lblDatabase = new System.Windows.Forms.Label();
			this.cboDatabase = new System.Windows.Forms.ComboBox();
			this.btnConnect = new System.Windows.Forms.Button();
			this.lblTables = new System.Windows.Forms.Label();
			this.lstTables = new System.Windows.Forms.ListBox();
			this.lblViews = new System.Windows.Forms.Label();
			this.lstViews = new System.Windows.Forms.ListBox();
			this.lblProcs = new System.Windows.Forms.Label();
			this.lstProcs = new System.Windows.Forms.ListBox();
			this.lblColumns = new System.Windows.Forms.Label();
			this.clbColumns = new System.Windows.Forms.CheckedListBox();
			this.gpbGenSettings = new System.Windows.Forms.GroupBox();
			this.lblGenType = new System.Windows.Forms.Label();
			this.cboGenType = new System.Windows.Forms.ComboBox();
			this.btnGen = new System.Windows.Forms.Button();
			this.txtOutput = new System.Windows.Forms.TextBox();
			this.btnRunSQL = new System.Windows.Forms.Button();
			this.btnQuery = new System.Windows.Forms.Button();
			this.lblTbInfo = new System.Windows.Forms.Label();
			this.txtTbInfo = new System.Windows.Forms.TextBox();
			this.lblClassName = new System.Windows.Forms.Label();
			this.txtClassName = new System.Windows.Forms.TextBox();
			this.lblClassInfo = new System.Windows.Forms.Label();
			this.txtClassInfo = new System.Windows.Forms.TextBox();
			this.lblModelClassName = new System.Windows.Forms.Label();
			this.txtModelClassName = new System.Windows.Forms.TextBox();
			this.lblVersion = new System.Windows.Forms.Label();
			this.cboVersion = new System.Windows.Forms.ComboBox();
			this.chkCachePrams = new System.Windows.Forms.CheckBox();
			this.lblControlType = new System.Windows.Forms.Label();
			this.txtControlType = new System.Windows.Forms.TextBox();
			this.gpbGenSettings.SuspendLayout();
			this.SuspendLayout();
			// 
			// mnuMain
			// 
			this.mnuMain.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.mnuFile,
																						this.mnuTools,
																						this.mnuHelp});
			// 
			// mnuFile
			// 
			this.mnuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.mnuConnect,
																						this.mnuExit});
			this.mnuFile.Index = 0;
			this.mnuFile.Text = "文件(&F)";
			// 
			// mnuConnect
			// 
			this.mnuConnect.Index = 0;
			this.mnuConnect.Text = "连接数据库(&C)";
			this.mnuConnect.Click += new System.EventHandler(this.mnuConnect_Click);
			// 
			// mnuExit
			// 
			this.mnuExit.Index = 1;
			this.mnuExit.Text = "退出(&X)";
			this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
			// 
			// mnuTools
			// 
			this.mnuTools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.mnuSettings});
			this.mnuTools.Index = 1;
			this.mnuTools.Text = "工具(&T)";
			// 
			// mnuSettings
			// 
			this.mnuSettings.Index = 0;
			this.mnuSettings.Text = "设置(&S)...";
			this.mnuSettings.Click += new System.EventHandler(this.mnuSettings_Click);
			// 
			// mnuHelp
			// 
			this.mnuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.mnuAbout});
			this.mnuHelp.Index = 2;
			this.mnuHelp.Text = "帮助(&H)";
			// 
			// mnuAbout
			// 
			this.mnuAbout.Index = 0;
			this.mnuAbout.Text = "关于CodePlus(&A)...";
			this.mnuAbout.Click += new System.EventHandler(this.mnuAbout_Click);
			// 
			// lblDatabase
			// 
			this.lblDatabase.Location = new System.Drawing.Point(8, 11);
			this.lblDatabase.Name = "lblDatabase";
			this.lblDatabase.Size = new System.Drawing.Size(48, 16);
			this.lblDatabase.TabIndex = 0;
			this.lblDatabase.Text = "数据库：";
			// 
			// cboDatabase
			// 
			this.cboDatabase.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboDatabase.Location = new System.Drawing.Point(56, 8);
			this.cboDatabase.Name = "cboDatabase";
			this.cboDatabase.Size = new System.Drawing.Size(88, 20);
			this.cboDatabase.TabIndex = 1;
			this.cboDatabase.SelectedIndexChanged += new System.EventHandler(this.cboDatabase_SelectedIndexChanged);
			// 
			// btnConnect
			// 
			this.btnConnect.Location = new System.Drawing.Point(148, 7);
			this.btnConnect.Name = "btnConnect";
			this.btnConnect.Size = new System.Drawing.Size(44, 23);
			this.btnConnect.TabIndex = 2;
			this.btnConnect.Text = "连接";
			this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
			// 
			// lblTables
			// 
			this.lblTables.Location = new System.Drawing.Point(8, 40);
			this.lblTables.Name = "lblTables";
			this.lblTables.Size = new System.Drawing.Size(184, 16);
			this.lblTables.TabIndex = 3;
			this.lblTables.Text = "表：";
			// 
			// lstTables
			// 
			this.lstTables.Location = new System.Drawing.Point(8, 56);
			this.lstTables.Name = "lstTables";
			this.lstTables.Size = new System.Drawing.Size(184, 136);
			this.lstTables.TabIndex = 4;
			this.lstTables.SelectedIndexChanged += new System.EventHandler(this.lstTables_SelectedIndexChanged);
			// 
			// lblViews
			// 
			this.lblViews.Location = new System.Drawing.Point(8, 200);
			this.lblViews.Name = "lblViews";
			this.lblViews.Size = new System.Drawing.Size(184, 16);
			this.lblViews.TabIndex = 5;
			this.lblViews.Text = "视图：";
			// 
			// lstViews
			// 
			this.lstViews.Location = new System.Drawing.Point(8, 216);
			this.lstViews.Name = "lstViews";
			this.lstViews.Size = new System.Drawing.Size(184, 100);
			this.lstViews.TabIndex = 6;
			this.lstViews.SelectedIndexChanged += new System.EventHandler(this.lstViews_SelectedIndexChanged);
			// 
			// lblProcs
			// 
			this.lblProcs.Location = new System.Drawing.Point(8, 324);
			this.lblProcs.Name = "lblProcs";
			this.lblProcs.Size = new System.Drawing.Size(184, 16);
			this.lblProcs.TabIndex = 7;
			this.lblProcs.Text = "存储过程：";
			// 
			// lstProcs
			// 
			this.lstProcs.Location = new System.Drawing.Point(8, 340);
			this.lstProcs.Name = "lstProcs";
			this.lstProcs.Size = new System.Drawing.Size(184, 100);
			this.lstProcs.TabIndex = 8;
			this.lstProcs.SelectedIndexChanged += new System.EventHandler(this.lstProcs_SelectedIndexChanged);
			// 
			// lblColumns
			// 
			this.lblColumns.Location = new System.Drawing.Point(200, 11);
			this.lblColumns.Name = "lblColumns";
			this.lblColumns.Size = new System.Drawing.Size(200, 16);
			this.lblColumns.TabIndex = 9;
			this.lblColumns.Text = "字段(请勾选主键)：";
			// 
			// clbColumns
			// 
			this.clbColumns.CheckOnClick = true;
			this.clbColumns.Location = new System.Drawing.Point(200, 32);
			this.clbColumns.Name = "clbColumns";
			this.clbColumns.Size = new System.Drawing.Size(200, 180);
			this.clbColumns.TabIndex = 10;
			// 
			// gpbGenSettings
			// 
			this.gpbGenSettings.Controls.AddRange(new System.Windows.Forms.Control[] {
																						  this.lblTbInfo,
																						  this.txtTbInfo,
																						  this.lblClassName,
																						  this.txtClassName,
																						  this.lblClassInfo,
																						  this.txtClassInfo,
																						  this.lblModelClassName,
																						  this.txtModelClassName,
																						  this.lblVersion,
																						  this.cboVersion,
																						  this.chkCachePrams,
																						  this.lblControlType,
																						  this.txtControlType});
			this.gpbGenSettings.Location = new System.Drawing.Point(200, 216);
			this.gpbGenSettings.Name = "gpbGenSettings";
			this.gpbGenSettings.Size = new System.Drawing.Size(200, 224);
			this.gpbGenSettings.TabIndex = 11;
			this.gpbGenSettings.TabStop = false;
			this.gpbGenSettings.Text = "生成设置";
			// 
			// lblTbInfo
			// 
			this.lblTbInfo.Location = new System.Drawing.Point(8, 24);
			this.lblTbInfo.Name = "lblTbInfo";
			this.lblTbInfo.Size = new System.Drawing.Size(64, 16);
			this.lblTbInfo.TabIndex = 0;
			this.lblTbInfo.Text = "表说明：";
			// 
			// txtTbInfo
			// 
			this.txtTbInfo.Location = new System.Drawing.Point(72, 20);
			this.txtTbInfo.Name = "txtTbInfo";
			this.txtTbInfo.Size = new System.Drawing.Size(120, 21);
			this.txtTbInfo.TabIndex = 1;
			this.txtTbInfo.Text = "";
			// 
			// lblClassName
			// 
			this.lblClassName.Location = new System.Drawing.Point(8, 52);
			this.lblClassName.Name = "lblClassName";
			this.lblClassName.Size = new System.Drawing.Size(64, 16);
			this.lblClassName.TabIndex = 2;
			this.lblClassName.Text = "类名：";
			// 
			// txtClassName
			// 
			this.txtClassName.Location = new System.Drawing.Point(72, 48);
			this.txtClassName.Name = "txtClassName";
			this.txtClassName.Size = new System.Drawing.Size(120, 21);
			this.txtClassName.TabIndex = 3;
			this.txtClassName.Text = "";
			// 
			// lblClassInfo
			// 
			this.lblClassInfo.Location = new System.Drawing.Point(8, 80);
			this.lblClassInfo.Name = "lblClassInfo";
			this.lblClassInfo.Size = new System.Drawing.Size(64, 16);
			this.lblClassInfo.TabIndex = 4;
			this.lblClassInfo.Text = "类说明：";
			// 
			// txtClassInfo
			// 
			this.txtClassInfo.Location = new System.Drawing.Point(72, 76);
			this.txtClassInfo.Name = "txtClassInfo";
			this.txtClassInfo.Size = new System.Drawing.Size(120, 21);
			this.txtClassInfo.TabIndex = 5;
			this.txtClassInfo.Text = "";
			// 
			// lblModelClassName
			// 
			this.lblModelClassName.Location = new System.Drawing.Point(8, 108);
			this.lblModelClassName.Name = "lblModelClassName";
			this.lblModelClassName.Size = new System.Drawing.Size(64, 16);
			this.lblModelClassName.TabIndex = 6;
			this.lblModelClassName.Text = "Model类：";
			// 
			// txtModelClassName
			// 
			this.txtModelClassName.Location = new System.Drawing.Point(72, 104);
			this.txtModelClassName.Name = "txtModelClassName";
			this.txtModelClassName.Size = new System.Drawing.Size(120, 21);
			this.txtModelClassName.TabIndex = 7;
			this.txtModelClassName.Text = "";
			// 
			// lblVersion
			// 
			this.lblVersion.Location = new System.Drawing.Point(8, 136);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(64, 16);
			this.lblVersion.TabIndex = 8;
			this.lblVersion.Text = "版本：";
			// 
			// cboVersion
			// 
			this.cboVersion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboVersion.Items.AddRange(new object[] {
													"1",
													"2"});
			this.cboVersion.Location = new System.Drawing.Point(72, 132);
			this.cboVersion.Name = "cboVersion";
			this.cboVersion.Size = new System.Drawing.Size(48, 20);
			this.cboVersion.TabIndex = 9;
			// 
			// chkCachePrams
			// 
			this.chkCachePrams.Location = new System.Drawing.Point(128, 132);
			this.chkCachePrams.Name = "chkCachePrams";
			this.chkCachePrams.Size = new System.Drawing.Size(72, 20);
			this.chkCachePrams.TabIndex = 10;
			this.chkCachePrams.Text = "缓存参数";
			// 
			// lblControlType
			// 
			this.lblControlType.Location = new System.Drawing.Point(8, 164);
			this.lblControlType.Name = "lblControlType";
			this.lblControlType.Size = new System.Drawing.Size(64, 16);
			this.lblControlType.TabIndex = 11;
			this.lblControlType.Text = "控件类型：";
			// 
			// txtControlType
			// 
			this.txtControlType.Location = new System.Drawing.Point(72, 160);
			this.txtControlType.Name = "txtControlType";
			this.txtControlType.Size = new System.Drawing.Size(120, 21);
			this.txtControlType.TabIndex = 12;
			this.txtControlType.Text = "TextBox";
			// 
			// lblGenType
			// 
			this.lblGenType.Location = new System.Drawing.Point(408, 11);
			this.lblGenType.Name = "lblGenType";
			this.lblGenType.Size = new System.Drawing.Size(40, 16);
			this.lblGenType.TabIndex = 12;
			this.lblGenType.Text = "生成：";
			// 
			// cboGenType
			// 
			this.cboGenType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboGenType.Items.AddRange(new object[] {
													"GenProcInsert",
													"GenProcUpdate",
													"GenProcDelete",
													"GenProcSelect",
													"GenProcSelectXML",
													"GenProcExist",
													"GenClassProperty",
													"GenClassConstructor",
													"GenClassMethodCreate",
													"GenClassMethodModify",
													"GenClassMethodDelete",
													"GenClassMethodSelect",
													"GenClassMethodSelectToDataSet",
													"GenClassMethodSelectToXmlReader",
													"GenClassMethodSelectToArrayList",
													"GenClassMethodInit",
													"GenClassMethodIsExist",
													"GenPresRWDataSource",
													"GenPresSetValue",
													"GenPresDataAccessPage",
													"ReplaceAllColumnsNull",
													"GetControlsPrefix"});
			this.cboGenType.Location = new System.Drawing.Point(448, 8);
			this.cboGenType.Name = "cboGenType";
			this.cboGenType.Size = new System.Drawing.Size(240, 20);
			this.cboGenType.TabIndex = 13;
			// 
			// btnGen
			// 
			this.btnGen.Location = new System.Drawing.Point(696, 7);
			this.btnGen.Name = "btnGen";
			this.btnGen.Size = new System.Drawing.Size(88, 23);
			this.btnGen.TabIndex = 14;
			this.btnGen.Text = "生成代码";
			this.btnGen.Click += new System.EventHandler(this.btnGen_Click);
			// 
			// txtOutput
			// 
			this.txtOutput.Font = new System.Drawing.Font("Courier New", 9F);
			this.txtOutput.Location = new System.Drawing.Point(408, 36);
			this.txtOutput.Multiline = true;
			this.txtOutput.Name = "txtOutput";
			this.txtOutput.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtOutput.Size = new System.Drawing.Size(376, 404);
			this.txtOutput.TabIndex = 15;
			this.txtOutput.Text = "";
			this.txtOutput.WordWrap = false;
			// 
			// btnRunSQL
			// 
			this.btnRunSQL.Location = new System.Drawing.Point(600, 448);
			this.btnRunSQL.Name = "btnRunSQL";
			this.btnRunSQL.Size = new System.Drawing.Size(88, 23);
			this.btnRunSQL.TabIndex = 16;
			this.btnRunSQL.Text = "执行SQL";
			this.btnRunSQL.Click += new System.EventHandler(this.btnRunSQL_Click);
			// 
			// btnQuery
			// 
			this.btnQuery.Location = new System.Drawing.Point(696, 448);
			this.btnQuery.Name = "btnQuery";
			this.btnQuery.Size = new System.Drawing.Size(88, 23);
			this.btnQuery.TabIndex = 17;
			this.btnQuery.Text = "查询";
			this.btnQuery.Click += new System.EventHandler(this.btnQuery_Click);
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 479);
			this.statusBar.Name = "statusBar";
			this.statusBar.Size = new System.Drawing.Size(792, 22);
			this.statusBar.TabIndex = 18;
			this.statusBar.Text = "就绪";
			// 
			// Default
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(792, 501);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																	  this.statusBar,
																	  this.lblDatabase,
																	  this.cboDatabase,
																	  this.btnConnect,
																	  this.lblTables,
																	  this.lstTables,
																	  this.lblViews,
																	  this.lstViews,
																	  this.lblProcs,
																	  this.lstProcs,
																	  this.lblColumns,
																	  this.clbColumns,
																	  this.gpbGenSettings,
																	  this.lblGenType,
																	  this.cboGenType,
																	  this.btnGen,
																	  this.txtOutput,
																	  this.btnRunSQL,
																	  this.btnQuery});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Menu = this.mnuMain;
			this.Name = "Default";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "CodePlus";
			this.gpbGenSettings.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// 在状态栏显示信息，可从任意线程调用
		/// </summary>
		public void SetStatusBarInfo(string info)
		{
			// Controls may only be touched on the thread that owns their handle. From a worker
			// thread the call is queued to the UI thread and this method runs again there.
			// BeginInvoke does not wait, so the caller returns before the text changes.
			if(this.InvokeRequired)
			{
				this.BeginInvoke(new SetStatusBarInfoHandler(this.SetStatusBarInfo),new object[]{info});
				return;
			}
			this.statusBar.Text = info;
		}

		private void mnuConnect_Click(object sender, System.EventArgs e)
		{
			this.LoadDatabases();
		}

		private void btnConnect_Click(object sender, System.EventArgs e)
		{
			this.LoadDatabases();
		}

		private void mnuExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void mnuSettings_Click(object sender, System.EventArgs e)
		{
			Settings frm = new Settings();
			// Both dialogs get this form through frmMain and are shown modally, owned by this
			// form.
			frm.frmMain = this;
			frm.ShowDialog(this);
		}

		private void mnuAbout_Click(object sender, System.EventArgs e)
		{
			About frm = new About();
			frm.frmMain = this;
			frm.ShowDialog(this);
		}

		internal void LoadDatabases()
		{
			// Starts as null so the finally block can tell whether GetDataBaseList threw before
			// returning a reader.
			SqlDataReader reader = null;
			this.SetStatusBarInfo("正在连接数据库...");
			try
			{
				reader = dbManage.GetDataBaseList();
				// If reading fails partway, the combo keeps whatever names were added before the
				// exception.
				this.cboDatabase.Items.Clear();
				while(reader.Read())
				{
					this.cboDatabase.Items.Add(reader["DATABASE_NAME"].ToString());
				}
				this.SetStatusBarInfo("连接成功，共有"+this.cboDatabase.Items.Count.ToString()+"个数据库");
			}
			catch(Exception ex)
			{
				this.SetStatusBarInfo("连接数据库失败!");
				MessageBox.Show("不能正常连接数据库，返回如下错误信息：\n"+ex.Message,"错误",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
			finally
			{
				if(reader!=null)
					reader.Close();
			}
		}

		private void cboDatabase_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.LoadObjects(this.cboDatabase.Text);
		}

		internal void LoadObjects(string dbName)
		{
			// Clears the loaded table and its columns before the lists change, so Generate can't
			// use columns from the previous database.
			this.tbName = string.Empty;
			this.clbColumns.DataSource = null;
			this.RefreshLists(dbName);
		}

		/// <summary>
		/// 刷新数据库的表、视图和存储过程列表
		/// </summary>
		internal void RefreshLists(string dbName)
		{
			try
			{
				// FillList closes each reader before the next query runs. If a query throws, lists
				// filled before it keep their new items, later lists keep their old ones, and the
				// status text is not updated.
				this.FillList(this.lstTables,dbManage.GetTableList(dbName));
				this.FillList(this.lstViews,dbManage.GetDBViewList(dbName));
				this.FillList(this.lstProcs,dbManage.GetDBProcList(dbName));
				this.SetStatusBarInfo("已打开数据库"+dbName);
			}
			catch(Exception ex)
			{
				MessageBox.Show("不能读取数据库"+dbName+"：\n"+ex.Message,"错误",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}

		private void FillList(ListBox list,SqlDataReader reader)
		{
			list.Items.Clear();
			while(reader.Read())
			{
				list.Items.Add(reader["name"].ToString());
			}
			reader.Close();
		}

		private void lstTables_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// SelectedIndex is -1 when nothing is selected; the guard skips loading then.
			if(this.lstTables.SelectedIndex!=-1)
				this.LoadColumns(this.lstTables.Text);
		}

		private void lstViews_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(this.lstViews.SelectedIndex!=-1)
			{
				this.LoadColumns(this.lstViews.Text);
				// Views show both their columns and their definition. Procedures only show source,
				// so tbName still names the last table or view loaded.
				this.ShowSource(this.lstViews.Text);
			}
		}

		private void lstProcs_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(this.lstProcs.SelectedIndex!=-1)
				this.ShowSource(this.lstProcs.Text);
		}

		/// <summary>
		/// 读取表或视图的字段，勾选的字段即为主键
		/// </summary>
		internal void LoadColumns(string name)
		{
			// Resets first, so a failed read or an over-limit table leaves no stale columns for
			// Generate.
			this.tbName = string.Empty;
			this.clbColumns.DataSource = null;
			try
			{
				ArrayList columns = dbManage.GetColumns(this.cboDatabase.Text,name);
				// The code treats null as the column limit in its status message; tbName stays
				// empty and generation is refused.
				if(columns==null)
				{
					this.SetStatusBarInfo(name+"的字段超过15个，不能读取!");
					return;
				}
				// Each item is shown by its Name property. The checked items are the ones the
				// column label asks the user to mark as primary keys.
				this.clbColumns.DataSource = columns;
				this.clbColumns.DisplayMember = "Name";
				this.tbName = name;
				// Only fills an empty class name, so a name the user typed survives switching
				// tables.
				if(this.txtClassName.Text==string.Empty)
					this.txtClassName.Text = name;
				this.SetStatusBarInfo("已读取"+name+"的"+columns.Count.ToString()+"个字段");
			}
			catch(Exception ex)
			{
				MessageBox.Show("不能读取"+name+"的字段：\n"+ex.Message,"错误",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}

		internal void ShowSource(string name)
		{
			try
			{
				// First turns CRLF into LF, then every LF into CRLF. Mixed text such as
				// "a\r\nb\nc" becomes "a\r\nb\r\nc" without doubling any CR, which the multiline
				// TextBox needs to break lines.
				this.txtOutput.Text = dbManage.GetProcSource(this.cboDatabase.Text,name).Replace("\r\n","\n").Replace("\n","\r\n");
			}
			catch(Exception ex)
			{
				MessageBox.Show("不能读取"+name+"的源码：\n"+ex.Message,"错误",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}

		private void btnGen_Click(object sender, System.EventArgs e)
		{
			this.Generate(this.cboGenType.Text);
		}

		/// <summary>
		/// Dispatches on the exact item text from cboGenType; a kind with no case leaves result
		/// empty, which clears the output box. GetControlsPrefix reads only txtControlType, so it
		/// is the one kind allowed with no table loaded.
		/// </summary>
		internal void Generate(string kind)
		{
			if(this.tbName==string.Empty && kind!="GetControlsPrefix")
			{
				MessageBox.Show("请先选择表或视图!","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return;
			}
			CheckedListBox list = this.clbColumns;
			string tbInfo = this.txtTbInfo.Text;
			string className = this.txtClassName.Text;
			string classInfo = this.txtClassInfo.Text;
			string modelClassName = this.txtModelClassName.Text;
			// Turns the list index back into the shown number: index 0 gives 1, index 1 gives 2.
			int version = this.cboVersion.SelectedIndex+1;
			bool enableCachePrams = this.chkCachePrams.Checked;
			string result = string.Empty;
			try
			{
				switch(kind)
				{
					case "GenProcInsert": result = genCode.GenProcInsert(list,tbName,tbInfo); break;
					case "GenProcUpdate": result = genCode.GenProcUpdate(list,tbName,tbInfo); break;
					case "GenProcDelete": result = genCode.GenProcDelete(list,tbName,tbInfo); break;
					case "GenProcSelect": result = genCode.GenProcSelect(list,tbName,tbInfo); break;
					case "GenProcSelectXML": result = genCode.GenProcSelectXML(list,tbName,tbInfo); break;
					case "GenProcExist": result = genCode.GenProcExist(list,tbName,tbInfo); break;
					case "GenClassProperty": result = genCode.GenClassProperty(list); break;
					case "GenClassConstructor": result = genCode.GenClassConstructor(list,className,modelClassName,version); break;
					case "GenClassMethodCreate": result = genCode.GenClassMethodCreate(list,tbName,className,classInfo,modelClassName,version,enableCachePrams); break;
					case "GenClassMethodModify": result = genCode.GenClassMethodModify(list,tbName,className,classInfo,modelClassName,version,enableCachePrams); break;
					case "GenClassMethodDelete": result = genCode.GenClassMethodDelete(list,tbName,className,classInfo,version,enableCachePrams); break;
					case "GenClassMethodSelect": result = genCode.GenClassMethodSelect(list,tbName,className,classInfo,version,enableCachePrams); break;
					case "GenClassMethodSelectToDataSet": result = genCode.GenClassMethodSelectToDataSet(list,tbName,className,classInfo,version,enableCachePrams); break;
					case "GenClassMethodSelectToXmlReader": result = genCode.GenClassMethodSelectToXmlReader(list,tbName,className,classInfo,version,enableCachePrams); break;
					case "GenClassMethodSelectToArrayList": result = genCode.GenClassMethodSelectToArrayList(list,tbName,className,classInfo,modelClassName,version,enableCachePrams); break;
					case "GenClassMethodInit": result = genCode.GenClassMethodInit(list,tbName,className,classInfo,modelClassName,version,enableCachePrams); break;
					case "GenClassMethodIsExist": result = genCode.GenClassMethodIsExist(list,tbName,className,classInfo,version,enableCachePrams); break;
					case "GenPresRWDataSource": result = genCode.GenPresRWDataSource(list,modelClassName); break;
					case "GenPresSetValue": result = genCode.GenPresSetValue(list,modelClassName); break;
					case "GenPresDataAccessPage": result = genCode.GenPresDataAccessPage(list,modelClassName); break;
					case "ReplaceAllColumnsNull": result = genCode.ReplaceAllColumnsNull(list,tbName); break;
					case "GetControlsPrefix": result = genCode.GetControlsPrefix(this.txtControlType.Text); break;
				}
			}
			catch(Exception ex)
			{
				// On failure the output box keeps its previous text.
				MessageBox.Show("生成失败(请检查主键的勾选)：\n"+ex.Message,"错误",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return;
			}
			// Each LF from the generator becomes CRLF so the TextBox shows the line breaks.
			this.txtOutput.Text = result.Replace("\n","\r\n");
			this.SetStatusBarInfo(kind+"生成完毕!");
		}

		private void btnRunSQL_Click(object sender, System.EventArgs e)
		{
			this.RunSQL();
		}

		/// <summary>
		/// 在后台线程中对所选数据库执行输出框中的SQL
		/// </summary>
		internal Thread RunSQL()
		{
			// The SQL text and database name are read here on the UI thread and handed to the
			// worker, which does not touch the controls. Returns the started thread, or null if no
			// database is chosen.
			if(this.cboDatabase.Text==string.Empty)
			{
				MessageBox.Show("请先选择数据库!","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return null;
			}
			this.SetStatusBarInfo("开始执行SQL...");
			MultiThreadAction action = new MultiThreadAction(new object[]{this.txtOutput.Text,this.cboDatabase.Text});
			Thread t = new Thread(new ParameterizedThreadStart(this.RunSQLThread));
			t.Start(action);
			return t;
		}

		private void RunSQLThread(object state)
		{
			MultiThreadAction action = (MultiThreadAction)state;
			// Args[1] is the database captured at start, so on success that database's lists are
			// reloaded even if the user has picked another since. The BeginInvoke is skipped when
			// the form has no handle, because it needs one to queue the call.
			action.ReturnValue = dbManage.RunSQL((string)action.Args[0],(string)action.Args[1]);
			if(action.ReturnValue && this.IsHandleCreated)
				this.BeginInvoke(new SetStatusBarInfoHandler(this.RefreshLists),new object[]{action.Args[1]});
			// Safe to call from this worker thread because SetStatusBarInfo re-queues itself onto
			// the UI thread.
			this.SetStatusBarInfo(action.ReturnValue?"SQL执行成功!":"SQL执行失败!");
		}

		private void btnQuery_Click(object sender, System.EventArgs e)
		{
			this.RunQuery();
		}

		/// <summary>
		/// 执行查询并在输出框中显示结果
		/// </summary>
		internal void RunQuery()
		{
			// Runs synchronously, unlike RunSQL. A null reader from the out overload signals
			// failure. The result replaces the SQL in the output box: a header line of column
			// names, then one line per row, each value followed by a tab. For example, columns id
			// and name with one row (1, a) give "id\tname\t\r\n1\ta\t\r\n".
			if(this.cboDatabase.Text==string.Empty)
			{
				MessageBox.Show("请先选择数据库!","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return;
			}
			SqlDataReader reader = null;
			dbManage.RunSQL(this.txtOutput.Text,this.cboDatabase.Text,out reader);
			if(reader==null)
			{
				this.SetStatusBarInfo("查询失败!");
				return;
			}
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for(int i=0;i<reader.FieldCount;i++)
				sb.Append(reader.GetName(i)+"\t");
			sb.Append("\r\n");
			int rows = 0;
			while(reader.Read())
			{
				for(int i=0;i<reader.FieldCount;i++)
					sb.Append(reader[i].ToString()+"\t");
				sb.Append("\r\n");
				rows++;
			}
			reader.Close();
			this.txtOutput.Text = sb.ToString();
			this.SetStatusBarInfo("查询完毕，共"+rows.ToString()+"行");
		}
	}
}
