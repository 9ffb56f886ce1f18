using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;

namespace RALLANOR.CodePlus
{
	/// <summary>
	/// About 的摘要说明。
	/// </summary>
	public partial class About : System.Windows.Forms.Form
	{
		private System.Windows.Forms.RichTextBox rtxtRightInfo;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.PictureBox picLogo;
		private System.Windows.Forms.LinkLabel lklblOurUrl;
		private System.Windows.Forms.GroupBox gbline;
		private System.Windows.Forms.Button btnGetNewVersion;
		public Default frmMain;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public About()
		{
			InitializeComponent();
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void About_Load(object sender, System.EventArgs e)
		{
			// ProductVersion is the same string that CheckLastVersion parses as the local version.
			rtxtRightInfo.Text = "星河开发组出品\nCopyRight (c)2003-2004\n保留一切权利\n当前版本："+this.ProductVersion;
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void lklblOurUrl_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start("http://www.downloads.example");
		}

		private void btnGetNewVersion_Click(object sender, System.EventArgs e)
		{
			frmMain.SetStatusBarInfo("开始检查更新...");
			System.Threading.ThreadStart myThreadDelegate = new ThreadStart(this.CheckLastVersion);
			System.Threading.Thread myThread = new System.Threading.Thread(myThreadDelegate);
			// The thread is started and never joined, so this handler returns at once and the
			// dialog stays responsive while the web request runs.
			myThread.Start();
            
		}
		private void CheckLastVersion()
		{
			Version myProductVersion=null;
			try
			{
			RALLANOR.CodePlus.WebServices.CodePlusOnNet cp = new RALLANOR.CodePlus.WebServices.CodePlusOnNet();
			frmMain.SetStatusBarInfo("联网成功...");

			string lastVersion=cp.GetLastVersion();
			frmMain.SetStatusBarInfo("获得最新版本号...");

			// Versions are compared part by part, so 1.1.0 is newer than 1.0.10. Text that is
			// not a version throws, and the catch below reports the failure.
			myProductVersion=new Version(lastVersion);
			Version myLocalversion=new Version(this.ProductVersion);
			// Only a strictly larger server version counts as newer. Equal versions show the
			// up-to-date message.
			if(myLocalversion<myProductVersion)
			{
				 MessageBox.Show("发现新的CodePlus版本："+lastVersion+"\n请登录downloads.example网站下载最新版。","有新版本",MessageBoxButtons.YesNo,MessageBoxIcon.Information);
			}
			else
			{
				MessageBox.Show("您现在使用的版本即是最新版本!","信息",MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
			}
			catch
			{
				// Every exception lands here with the same connection-failure message, whether it
				// comes from building the client, the web call or parsing either version.
				MessageBox.Show("不能连接CodePlus.Net服务！\n或连接超时！","失败",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
			 // This runs after either branch or the catch, so the status bar always ends on the
			 // finished message.
			 frmMain.SetStatusBarInfo("完毕!"); 
		}
	}
}
