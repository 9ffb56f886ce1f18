/*
 * Extends the standard Web Forms button so that, at pre-render, its client onclick handler is
 * rebuilt from its properties. The handler can run page validation and a confirm prompt, then
 * shows WaitText, disables the button and starts the postback itself. The three properties only
 * store values, which are read when the handler is built.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RallaNor.Web.UI.WebControls
{
	/// <summary>
	/// 覆盖原有按钮控件，增加提示语和确认字段
	/// </summary>
	public class Button : System.Web.UI.WebControls.Button, INamingContainer
	{
		/// <summary>
		/// The caption the button shows on the client once the click passes validation and
		/// confirmation.
		/// </summary>
		private string waitText = "提交中...";
		[System.ComponentModel.DefaultValue( "提交中..." ),
		System.ComponentModel.Description( "按钮点击后显示的提示" ),
		System.ComponentModel.Category( "Appearance" )]
		public string WaitText
		{
			get{ return waitText; }
			set{ waitText=value; }
		}

		private bool needConfirm = false;
		/// <summary>
		/// Used only when needConfirm is true.
		/// </summary>
		private string confirmString="你确认要继续？" ;
		[ System.ComponentModel.Category("Appearance"),
		System.ComponentModel.DefaultValue("你确认要继续？"),
		System.ComponentModel.Description("确认信息")]
		public string ConfirmString
		{
			get {return confirmString ;}
			set {confirmString = value;}
		}
	
		[ System.ComponentModel.DefaultValue(false),
		System.ComponentModel.Category("Appearance"),
		System.ComponentModel.Description("是否弹出确认信息")]
		public bool NeedConfirm
		{
			get {return needConfirm ;}
			set {needConfirm = value;}
		}
		
		protected override void OnPreRender(EventArgs e)
		{
			System.Text.StringBuilder sb=new System.Text.StringBuilder();

			// Runs client validation of the button's ValidationGroup first when the button causes
			// validation and the validation script is on the page, so a failed check stops before
			// any confirm prompt or disabling.
			if (this.CausesValidation)
			{
			sb.Append("if (typeof(Page_ClientValidate) == 'function') { ");
            sb.AppendFormat("if (Page_ClientValidate('{0}') == false", this.ValidationGroup);
			sb.Append(") { return false; }} ");
			}

			if (needConfirm)
			{
				// A cancelled confirm returns false before the button is relabelled or disabled,
				// so the user can click again.
				sb.AppendFormat("if (confirm('{0}') == false)",confirmString);
				sb.Append("{return false;}");
			}
			
			// The relabel and disable run before the postback call, so the wait text is visible
			// while the request is sent.
			sb.AppendFormat("this.value = '{0}';",waitText);
			sb.Append("this.disabled = true;");
			// GetPostBackEventReference yields a script call that posts back on behalf of this
			// control, so the server raises the click for this button.
			sb.Append(Page.GetPostBackEventReference(this));
			sb.Append(";");
			// The whole onclick attribute is replaced on every request, so any earlier onclick
			// value is overwritten.
			Attributes["onclick"]=sb.ToString();
			base.OnPreRender(e);
		}
	}
}
