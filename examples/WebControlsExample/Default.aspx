<%@ Page Language="C#" %>
<%@ Register TagPrefix="rn" Namespace="RallaNor.Web.UI.WebControls" Assembly="RallaNor.Web.UI.WebControls" %>
<%@ Import Namespace="System.Data" %>
<script runat="server">
	// 示例页：Button、DatePicker 与 DBTreeView
	void Page_Load(object sender, EventArgs e)
	{
		DataTable codes = new DataTable();
		codes.Columns.Add("Code");
		codes.Columns.Add("Title");
		codes.Columns.Add("Checked");
		codes.Rows.Add("100", "文件", "0");
		codes.Rows.Add("100100", "新建", "1");
		codes.Rows.Add("100101", "打开", "0");
		codes.Rows.Add("200", "帮助", "0");
		codes.Rows.Add("200100", "关于", "1");
		dpRange.MinDate = new DateTime(2004, 1, 1);
		dpRange.MaxDate = new DateTime(2004, 12, 31);
		tree.DataSource = new DataView(codes);
		tree.DataBind();
	}

	void btnSubmit_Click(object sender, EventArgs e)
	{
		lblPosted.Text = "已提交：" + dpRange.Text;
	}
</script>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>RallaNor.Web.UI.WebControls 示例</title></head>
<body>
<form id="form1" runat="server">
	<p>范围 2004-01-01 至 2004-12-31：<rn:DatePicker id="dpRange" runat="server" Language="English" ShowFormat="Range"
		ReadOnly="false" Width="160px" /></p>
	<p>今后七天：<rn:DatePicker id="dpAfter" runat="server" Language="English" ShowFormat="AfterDays" AfterDays="7" Width="160px" /></p>
	<p>不限：<rn:DatePicker id="dpAny" runat="server" Width="160px" />
	今天以后：<rn:DatePicker id="dpToday" runat="server" ShowFormat="AfterToday" HasDropDown="false" Width="160px" /></p>
	<rn:DBTreeView id="tree" runat="server" CodeMember="Code" TextMember="Title" UrlPath="Node.aspx"
		ShowNodeCheckBox="true" CheckBoxHasCheckedMember="Checked" Target="_blank">
		<rn:UrlParam Name="code" Value="Code" />
		<rn:UrlParam Name="title" Value="Title" />
	</rn:DBTreeView>
	<p><rn:Button id="btnSubmit" runat="server" Text="提交" NeedConfirm="true" ConfirmString="确定提交吗？" WaitText="提交中..." OnClick="btnSubmit_Click" />
	<rn:Button id="btnCancel" runat="server" Text="取消" CausesValidation="false" />
	<asp:Label id="lblPosted" runat="server" /></p>
</form>
</body>
</html>
