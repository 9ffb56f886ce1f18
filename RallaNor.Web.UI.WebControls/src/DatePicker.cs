/*
 * Renders a date input as a one-row table holding a text box and a calendar image, and wires the
 * image to a client calendar script loaded from the assembly's resources. The text box is created
 * in a field initializer and reused by CreateChildControls, so the Text setter can write to it
 * before child controls exist; OnLoad copies its value back through Text. A PreRender handler,
 * subscribed in the constructor, registers the script and builds the image's onclick arguments
 * from ShowFormat, the date limits and the format. A designer class renders a script-free
 * imitation of the same table for design view.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Resources;

namespace RallaNor.Web.UI.WebControls
{
	/// <summary>
	/// 日期选择控件
	/// </summary>
	[
	DefaultProperty( "Date" ),
	ToolboxData( "<{0}:DatePicker runat=server></{0}:DatePicker>" ),
	Designer("RallaNor.Web.UI.WebControls.DatePickerDesigner,RallaNor.Web.UI.WebControls")]
	public class DatePicker :  WebControl, INamingContainer
	{

		/// <summary>
		/// Created only when PreRender finds the script block not yet registered on the page.
		/// </summary>
		private ResourceManager resources;		

		private string g_strText = "";
		private bool g_bReadOnly = true;
		private string g_strImageUrl = "/webctrl_client/DatePicker/images/DatePicker.gif";

		/// <summary>
		/// MinDate and MaxDate are read only when ShowFormat is Range, and AfterDays only when it
		/// is AfterDays.
		/// </summary>
		private DateTime _mindate;
		private DateTime _maxdate;
		private ShowFormatEnum _showformat;
		private int _afterdays;
		private bool _hasdropdown = true;
        private string _css = null;

		/// <summary>
		/// Passed lowercased to the client script, e.g. "YYYY-MM-DD" is sent as "yyyy-mm-dd".
		/// </summary>
		private string _dateformat = "YYYY-MM-DD";//设置日期格式
        private DateLanguage _language = DateLanguage.Chinese;
        private string _upimage = "/webctrl_client/DatePicker/images/up.gif";
        private string _downimage = "/webctrl_client/DatePicker/images/down.gif";

		/// <summary>
		/// One instance lives for the control's lifetime, so the Text setter and
		/// CreateChildControls share it.
		/// </summary>
		TextBox g_TextBox = new TextBox();
	
		/// <summary>
		/// constructor
		/// </summary>
		public DatePicker()
		{
			// The public PreRender method is attached to the base PreRender event instead of
			// overriding OnPreRender.
			base.PreRender += new EventHandler(PreRender);
		}

		/// <summary>
		/// 获取日期数据，Date类型
		/// </summary>
		[
		DefaultValue(""),
		Browsable(false),
		Category("Data"),
		Description("返回日期型数据")
		]
		public DateTime Date
		{
			// Parses Text with DateTime.Parse; an empty or unparseable Text throws an Exception
			// whose message includes the parse error.
			get
			{
				try 
				{
					return DateTime.Parse(this.Text);
				}
				catch(Exception e)
				{
					throw new Exception("日期错误!" + e.ToString());
				}
			}
			set
			{
				// The short date string is culture dependent; the Text setter reparses it into
				// year-month-day form.
				this.Text = value.ToShortDateString();
			}
		}        

        /// <summary>
        /// 得到或设置组件使用的语言
        /// </summary>
        public DateLanguage Language
        {
            get { return _language; }
            set { _language = value; }
        }
        /// <summary>
        /// 得到或设置下月按钮图片，一般可以在设计器中设置
        /// </summary>
        public string UpImage
        {
            get { return _upimage; }
            set { _upimage = value; }
        }
        /// <summary>
        /// 得到或设置上月按钮图片，一般可以在设计器中设置
        /// </summary>
        public string DownImage
        {
            get { return _downimage; }
            set { _downimage = value; }
        }

		/// <summary>
		/// 如用/d/mm/yyyy类型，则设置为dmy
		/// </summary>
		public string SetDateFormat
		{
			get{return _dateformat;}
			set{_dateformat = value;}
		}

        public string CSS { get { return _css; } set { _css = value; } }

		/// <summary>
		/// 是否以下拉列表方式显示月份选择
		/// </summary>
		[
		DefaultValue(""),
		Category("Data"),
		Description("是否以下拉列表方式显示月份选择"),
		Browsable(true)
		]
		public bool HasDropDown
		{
			get{return _hasdropdown;}
			set{_hasdropdown = value;}
		}

		/// <summary>
		/// 获取日期字符串
		/// </summary>
		[
		Browsable(true),		
		Category("Data"),		
		Description("日期字符串，格式为2004-01-01"),
		DefaultValue("")
		]
		public string Text
		{
			get
			{
				return g_strText;
			}

			set
			{
				try 
				{
					string tmpDateString = value;

					if(tmpDateString != "")
					{
						try 
						{
							DateTime tmpDateTime = DateTime.Parse(tmpDateString);
							// Parsed dates are stored without zero padding, e.g. input 2004-01-05
							// becomes "2004-1-5".
							tmpDateString = tmpDateTime.Year.ToString() + "-" + tmpDateTime.Month.ToString() + "-" + tmpDateTime.Day.ToString();
						}
						catch
						{
							// Text that does not parse is kept as given.
							;
						}
					}

					// The child text box and the field are both updated so that what is rendered
					// matches what Text returns.
					g_TextBox.Text = tmpDateString;
					g_strText = tmpDateString;

				}
				catch
				{
					g_strText = "";
				}
			}
		}

		/// <summary>
		/// 是否显示为只读
		/// </summary>
		[
		DefaultValue(true),
		Category("Behavior"),
		Description("是否只读")
		]
		public bool ReadOnly
		{
			get
			{
				return g_bReadOnly;
			}
			set
			{
				g_bReadOnly = value;
			}
		}

		/// <summary>
		/// 获取或设置日历按钮图片
		/// </summary>
		[ 
		Category("Appearance"),
		DefaultValue("/webctrl_client/DatePicker/images/DatePicker.gif"),
		Description("设置按钮图片")
		]
		public string ImageUrl
		{
			get
			{
				return g_strImageUrl;
			}
			set
			{
				g_strImageUrl = value;				
			}
		}

		/// <summary>
		/// 最小日期
		/// </summary>
		public DateTime MinDate
		{
			get
			{
				return _mindate;
			}
			set
			{
				_mindate = value;
			}
		}

		/// <summary>
		/// 最大日期
		/// </summary>
		public DateTime MaxDate
		{
			get
			{
				return _maxdate;
			}
			set
			{
				_maxdate = value;
			}
		}

		/// <summary>
		/// 日期类型
		/// </summary>
		public ShowFormatEnum ShowFormat
		{
			get
			{
				// ShowFormat is kept in ViewState so a value set in code survives postbacks;
				// before any set, the field's default value is returned.
				if(ViewState["ShowFormat"] != null)
				{
					return (ShowFormatEnum)ViewState["ShowFormat"];
				}
				else
				{
					return _showformat;
				}
			}
			set
			{
				_showformat = value;
				ViewState["ShowFormat"] = _showformat;
			}
		}

		/// <summary>
		/// 设置几日后有效
		/// </summary>
		public int AfterDays
		{
			get
			{
				return _afterdays;
			}
			set
			{
				_afterdays = value;
			}
		}

		/*override CreateChildControls*/
		protected override void CreateChildControls()
		{

			// The table takes the control's width and height; the image cell is set to 1 pixel so
			// the text box cell takes the remaining width.
			Table table = new Table();
			table.BorderWidth = Unit.Pixel(0);
			table.CellPadding = 0;
			table.CellSpacing = 0;
			table.Width = this.Width;
			table.Height = this.Height;

			TableRow row = new TableRow();
			TableCell c1 = new TableCell();
			c1.HorizontalAlign = HorizontalAlign.Center;
			c1.VerticalAlign = VerticalAlign.Middle;
			TableCell c2 = new TableCell();
			c2.Width = Unit.Pixel(1);
			c2.HorizontalAlign = HorizontalAlign.Center;
			c2.VerticalAlign = VerticalAlign.Middle;

			// ID "txt" is the name PreRender later finds with FindControl.
			TextBox tbox = g_TextBox;
			tbox.ID = "txt";
			tbox.Width = Unit.Percentage(100);
			tbox.Height = this.Height;
			tbox.Text = Text;
			tbox.ToolTip = this.ToolTip;
			// Read-only is set on the client only: a server-side ReadOnly text box ignores the
			// posted value, and the date picked on the client would be lost.
			if (ReadOnly)
				tbox.Attributes["readonly"] = "readonly";

			// ID "datepickerbtn" is likewise looked up in PreRender to attach the click handlers.
			HtmlImage img = new HtmlImage();
			img.ID = "datepickerbtn";
			img.Src = ImageUrl;

			c1.Controls.Add(tbox);
			c2.Controls.Add(img);
		
			row.Controls.Add(c1);
			row.Controls.Add(c2);

			table.Controls.Add(row);

			this.Controls.Add(table);
	
		}	

		public void PreRender(Object sender,EventArgs e)
		{

            // Insert the client script in the page.
			
			if(!Page.IsClientScriptBlockRegistered("clientScript"))
			{
                //1.产生设计对象资源
                resources = new ResourceManager("RallaNor.Web.UI.WebControls.DatePicker", this.GetType().Module.Assembly);
                // The script text is the "js" string resource of this control's resource set; the
                // steps below customise it by plain string replacement.
                string sm = resources.GetString("js");
                
                //2.replace language
                if (_language == DateLanguage.Chinese)
                { 
                    // setweeklanguage and setmonthlanguage are literal tokens in the script,
                    // replaced by quoted name lists; any Language other than Chinese gets the
                    // English names.
                    sm = sm.Replace("setweeklanguage", "\"日\",\"一\",\"二\",\"三\",\"四\",\"五\",\"六\"");
                    sm = sm.Replace("setmonthlanguage", "\"一月\",\"二月\",\"三月\",\"四月\",\"五月\",\"六月\",\"七月\",\"八月\",\"九月\",\"十月\",\"十一\",\"十二\"");
                }
                else
                {
                    sm = sm.Replace("setweeklanguage", "\"Su\",\"Mo\",\"Tu\",\"We\",\"Th\",\"Fr\",\"Sa\"");
                    sm = sm.Replace("setmonthlanguage", "\"January\",\"February\",\"March\",\"April\",\"May\",\"June\",\"July\",\"August\",\"September\",\"October\",\"November\",\"December\"");
                }

                //3.replace image
                sm = sm.Replace("upimage", _upimage);
                // The script is registered once per page under a fixed key, so the first picker to
                // render decides the language, images and CSS for every picker on that page.
                sm = sm.Replace("downimage", _downimage);

                //4.set css
                if (CSS == null)
                {
                    // With no CSS path, the "css" resource string is appended to the script block;
                    // with one, a stylesheet link is registered once under its own key.
                    sm += resources.GetString("css");
                }
                else
                {
                    if (Page.IsClientScriptBlockRegistered("CSSclient") == false)
                    {
                        Page.RegisterClientScriptBlock("CSSclient",
                            string.Format("<link rel=\"STYLESHEET\" type=\"text/css\" href=\"{0}\">", CSS));
                    }
                }

                Page.RegisterClientScriptBlock("clientScript", sm);
			}		

			/*显示信息*/
			TextBox myTextBox = (TextBox)this.FindControl("txt");
			HtmlImage img = (HtmlImage)this.FindControl("datepickerbtn");

			//设置图片响应
			if(this.Enabled == true)
			{
				//响应方式
				string args;
				// Each case builds the argument list for g_Calendar.show, including its closing
				// parenthesis; the onclick below supplies the opening one.
				switch(this.ShowFormat)
				{
					case ShowFormatEnum.NoLimit :
						// HasDropDown is lowered to "true" or "false" so the result is a
						// JavaScript literal.
						args = string.Format("event,'{0}',{1}, '{2}')", myTextBox.ClientID, this.HasDropDown.ToString().ToLower(), this.SetDateFormat.ToLower()); //js的日期是大写
						break;
					case ShowFormatEnum.AfterDays :
						// The bounds are today and new Date().addDays(AfterDays-1); with AfterDays
						// 7 the script receives addDays(6).
						args = "event,'" + myTextBox.ClientID + "'," + this.HasDropDown.ToString().ToLower() + ",'" + this.SetDateFormat.ToLower() + "', new Date(),new Date().addDays(" + (AfterDays-1) + "))";
						break;
					case ShowFormatEnum.AfterToday :
						args = "event,'" + myTextBox.ClientID + "'," + this.HasDropDown.ToString().ToLower() + ",'" + this.SetDateFormat.ToLower() + "', new Date())";
						break;
					case ShowFormatEnum.Range :
						// JavaScript months are zero based, so a MinDate of 2004-03-15 is written
						// as new Date(2004,2,15).
						args = "event,'" + myTextBox.ClientID + "'," + this.HasDropDown.ToString().ToLower() + ",'" + this.SetDateFormat.ToLower() + "',new Date(" + this.MinDate.Year +"," + (this.MinDate.Month - 1) + "," + this.MinDate.Day + ")" + ",new Date(" + this.MaxDate.Year +"," + (this.MaxDate.Month - 1) + "," + this.MaxDate.Day + "))";
						break;
					default:
						args = "";
						break;
				}
				// Returning false keeps the image click from doing anything beyond opening the
				// calendar.
				img.Attributes["onclick"] = "g_Calendar.show(" + args + "; return false;";
				// timeoutId, timeoutDelay and calendarTimeout are names defined by the registered
				// client script.
				img.Attributes["onmouseover"] = "if (timeoutId) clearTimeout(timeoutId);return true;";
				img.Attributes["onmouseout"] = "if (timeoutDelay) calendarTimeout();";
			}
			else
			{
				// When the control is disabled, the text box is disabled and the image hidden, so
				// no calendar can be opened.
				myTextBox.Enabled = false;
				img.Visible = false;
			}
		}

		/*override OnLoad*/
		protected override void OnLoad (EventArgs e)
		{
			// Child controls must exist before g_TextBox is read, so that it is the instance in
			// the control tree.
			this.EnsureChildControls ();
			// Reassigning through Text normalises the date and keeps g_strText in step with the
			// text box.
			this.Text = g_TextBox.Text;
			base.OnLoad (e);
		}
	
	}

	/// <summary>
	/// DatePickerDesigner
	/// </summary>
	public class DatePickerDesigner:System.Web.UI.Design.ControlDesigner
	{
		//设计器方法
		public override string GetDesignTimeHtml()
		{

			// Builds a copy of the runtime layout from the component's current property values and
			// renders it to an HTML string for the design surface.
			RallaNor.Web.UI.WebControls.DatePicker datepicker=((RallaNor.Web.UI.WebControls.DatePicker)this.Component);
			// The markup below mirrors the runtime table layout without script.

			System.Web.UI.WebControls.Table table=new System.Web.UI.WebControls.Table();
			table.BorderWidth=System.Web.UI.WebControls.Unit.Pixel(0);
			table.CellPadding=0;
			table.CellSpacing=0;
			table.Width=datepicker.Width;
			table.Height=datepicker.Height;
			// Only the design-time table takes the position style, not the component itself.
			table.Style.Add("position","static");

			System.Web.UI.WebControls.TableRow row=new System.Web.UI.WebControls.TableRow();
			System.Web.UI.WebControls.TableCell c1=new System.Web.UI.WebControls.TableCell();
			c1.HorizontalAlign=System.Web.UI.WebControls.HorizontalAlign.Center;
			c1.VerticalAlign=System.Web.UI.WebControls.VerticalAlign.Middle;
			System.Web.UI.WebControls.TableCell c2=new System.Web.UI.WebControls.TableCell();
			c2.Width=System.Web.UI.WebControls.Unit.Pixel(1);
			c2.HorizontalAlign=System.Web.UI.WebControls.HorizontalAlign.Center;
			c2.VerticalAlign=System.Web.UI.WebControls.VerticalAlign.Middle;

			System.Web.UI.WebControls.TextBox tbox=new System.Web.UI.WebControls.TextBox();
			// Unlike the runtime box, whose ID is "txt", this box takes the component's ID,
			// CssClass and Enabled.
			tbox.ID=datepicker.ID;
			tbox.CssClass=datepicker.CssClass;
			tbox.Enabled=datepicker.Enabled;
			tbox.ToolTip = datepicker.ToolTip;
			tbox.Width=System.Web.UI.WebControls.Unit.Percentage(100);
			tbox.Height=System.Web.UI.WebControls.Unit.Percentage(100);
			tbox.Text=datepicker.Text;
			tbox.Attributes.Add("defaultValue",datepicker.Text);
			if(datepicker.ReadOnly)
				tbox.ReadOnly=this.ReadOnly;
			tbox.Style.Add("cursor","hand");

			System.Web.UI.WebControls.Image image=new System.Web.UI.WebControls.Image();
			image.ImageUrl=datepicker.ImageUrl;
			image.BorderWidth=System.Web.UI.WebControls.Unit.Pixel(0);
			image.Style.Add("cursor","hand");

			c1.Controls.Add(tbox);
			c2.Controls.Add(image);
		
			row.Controls.Add(c1);
			row.Controls.Add(c2);

			table.Controls.Add(row);

			// The table is rendered into an in-memory writer; its text is the design-time HTML
			// returned.
			System.IO.StringWriter sw=new System.IO.StringWriter();
			System.Web.UI.HtmlTextWriter tw=new System.Web.UI.HtmlTextWriter(sw);
			table.RenderControl(tw);

			return sw.ToString();
		}
	}
}
