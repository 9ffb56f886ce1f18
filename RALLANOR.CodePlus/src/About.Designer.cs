namespace RALLANOR.CodePlus
{
	public partial class About
	{
		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.picLogo = new System.Windows.Forms.PictureBox();
			this.rtxtRightInfo = new System.Windows.Forms.RichTextBox();
			this.lklblOurUrl = new System.Windows.Forms.LinkLabel();
			this.gbline = new System.Windows.Forms.GroupBox();
			this.btnGetNewVersion = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// picLogo
			// 
			this.picLogo.BackColor = System.Drawing.Color.White;
			this.picLogo.Location = new System.Drawing.Point(8, 8);
			this.picLogo.Name = "picLogo";
			this.picLogo.Size = new System.Drawing.Size(96, 96);
			this.picLogo.TabIndex = 0;
			this.picLogo.TabStop = false;
			// 
			// rtxtRightInfo
			// 
			this.rtxtRightInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.rtxtRightInfo.Location = new System.Drawing.Point(112, 8);
			this.rtxtRightInfo.Name = "rtxtRightInfo";
			this.rtxtRightInfo.ReadOnly = true;
			this.rtxtRightInfo.Size = new System.Drawing.Size(232, 72);
			this.rtxtRightInfo.TabIndex = 1;
			this.rtxtRightInfo.Text = "";
			// 
			// lklblOurUrl
			// 
			this.lklblOurUrl.Location = new System.Drawing.Point(112, 88);
			this.lklblOurUrl.Name = "lklblOurUrl";
			this.lklblOurUrl.Size = new System.Drawing.Size(232, 16);
			this.lklblOurUrl.TabIndex = 2;
			this.lklblOurUrl.TabStop = true;
			this.lklblOurUrl.Text = "http://www.downloads.example";
			this.lklblOurUrl.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lklblOurUrl_LinkClicked);
			// 
			// gbline
			// 
			this.gbline.Location = new System.Drawing.Point(8, 112);
			this.gbline.Name = "gbline";
			this.gbline.Size = new System.Drawing.Size(336, 8);
			this.gbline.TabIndex = 3;
			this.gbline.TabStop = false;
			// 
			// btnGetNewVersion
			// 
			this.btnGetNewVersion.Location = new System.Drawing.Point(176, 128);
			this.btnGetNewVersion.Name = "btnGetNewVersion";
			this.btnGetNewVersion.Size = new System.Drawing.Size(88, 23);
			this.btnGetNewVersion.TabIndex = 4;
			this.btnGetNewVersion.Text = "检查更新";
			this.btnGetNewVersion.Click += new System.EventHandler(this.btnGetNewVersion_Click);
			// 
			// btnClose
			// 
			this.btnClose.Location = new System.Drawing.Point(272, 128);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(72, 23);
			this.btnClose.TabIndex = 5;
			this.btnClose.Text = "关闭(&C)";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// About
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(352, 159);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnClose,
																		  this.btnGetNewVersion,
																		  this.gbline,
																		  this.lklblOurUrl,
																		  this.rtxtRightInfo,
																		  this.picLogo});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "About";
			this.Text = "关于CodePlus";
			this.Load += new System.EventHandler(this.About_Load);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
