using System;
using Microsoft.Web.UI.WebControls;
using System.ComponentModel;
using System.Web.UI;

namespace RallaNor.Web.UI.WebControls
{
	/// <summary>
	/// Define the Url params we used to build url. Also Add TREE Control designer support.
	/// </summary>
	[
		ParseChildren(true, "UrlParameters"),
		DefaultProperty("UrlParameters"),
		ToolboxData("<{0}:DBTreeView runat=server></{0}:DBTreeView>")
	]
	public class DBTreeView : Microsoft.Web.UI.WebControls.TreeView, INamingContainer
	{
		int	 codeLength = 3;
		System.Data.DataView dataSource=null;
		String nodeTextMember = String.Empty;
		String nodeUrlPathMember = String.Empty;
		String nodeUrlPath = String.Empty;
		bool useUrlDBPath = false;
		bool useDBCheckBoxSet = false;
		String nodeCheckBoxMember = String.Empty;
		String nodeDataMember = string.Empty;
		UrlParamCollection nodeUrlParameters = new UrlParamCollection();
		String nodeUrlTarget = string.Empty;
		bool showNodeCheckBox = false;
		bool showNodeUrl = false;
		String codeMember = String.Empty;
		String orderSyntax = String.Empty;
		String errorMsg = String.Empty;
		string checkBoxHasCheckedMember = String.Empty;
		bool hasCheckBoxHasCheckedMember = false;


		/// <summary>
		/// Inner markup items are added to UrlParameters; items that are not UrlParam are dropped.
		/// </summary>
		protected override void AddParsedSubObject(Object obj) 
		{
			try
			{
				UrlParameters.Add((UrlParam)obj);
			}
			catch
			{
				;
			}
		}

		/// <summary>
		/// the length of every code segment.
		/// such as 100100,100101, then the length is 3. Default is 3.
		/// </summary>
		[System.ComponentModel.Description("编码长度。\n如100100,100101，则每段长为3，则赋值为3。\n默认为3")]
		public int CodeLength
		{
			get{return codeLength;}
			set{codeLength=value;}
		}

		/// <summary>
		/// user the member to build the tree.
		/// </summary>
		[System.ComponentModel.Description("建立目录树的编码字段")]
		public String CodeMember
		{
			get{return codeMember;}
			set{codeMember=value;}
		}

		/// <summary>
		/// Define the order method used to build the tree.
		/// when you give code:
		/// Ordinal DESC OR Ordinal, you can Order the Tree acording to Ordinal.DESC OR Ordinal.ASC.
		/// PS:Ordinal is a field name which can be used to sort.
		/// </summary>
		[System.ComponentModel.Description("列立目录树的排序方法\n可以填入如：Ordinal DESC 或者 Ordinal\nOrdinal是用来排序的字段")]
		public String OrderBy
		{
			get{return orderSyntax;}
			set{orderSyntax=value;}
		}

		/// <summary>
		/// Define which member should add to TreeNode.NodeData property.
		/// </summary>
		[System.ComponentModel.Description("要附加在TreeNode的NodeData属性上的字段名称")]
		public string DataMember
		{
			get{return this.nodeDataMember;}
			set{this.nodeDataMember=value;}
		}

		/// <summary>
		/// please put all your content which must in the tree to this field.
		/// please invoke the field like this: theTree.DataSource=(System.Data.DataView
		/// </summary>
		[System.ComponentModel.Description("数据源，请将所有要显示到树上的内容一次性读出来，以DataView形式赋值到DataSource")]
		public System.Data.DataView DataSource
		{
			get{return this.dataSource;}
			set{this.dataSource=value;}
		}
	
		/// <summary>
		/// Define which field to display.
		/// </summary>
		[System.ComponentModel.Description("目录树结点显示的内容字段")]
		public String TextMember
		{
			get{return nodeTextMember;}
			set{nodeTextMember=value;}
		}

		/// <summary>
		/// Define what url the tree should invoke.
		/// Once you set the value, NodeUrlPathMember property will not work.
		/// </summary>
		[System.ComponentModel.Description("结点处理的Url，是静态的文件名。\n一旦设置了这个值，NodeUrlPathMember的设置即无效。\n（以设置的先后论）")]
		public String UrlPath
		{
			get{return nodeUrlPath;}
			// Whichever of UrlPath and UrlPathMember is set last decides where node urls come
			// from; either one turns on ShowNodeUrl.
			set{nodeUrlPath=value;useUrlDBPath=false;ShowNodeUrl=true;}
		}

		/// <summary>
		/// Define the column in you database which stores and every node's Url.
		/// Once you set the value,the UrlPath property will do not work any more, but if the UrlPathMemeber property doesn't work,UrlPathwill be some help.
		/// </summary>
		[System.ComponentModel.Description("数据库中定义Url属性字段。\n设定了这个值后，UrlPath属性自动无效，但，当UrlPathMember无效的时候，会尝试用UrlPath替代。")]
		public String UrlPathMember
		{
			get{return nodeUrlPathMember;}
			// Setting a url column also turns on ShowNodeUrl, without which CreateTreeNode
			// attaches no link.
			set{nodeUrlPathMember=value;useUrlDBPath=true;ShowNodeUrl=true;}
		}
		/// <summary>
		/// Define the url 's parameters
		/// </summary>
		[System.ComponentModel.Description("Url的参数")]
		[Browsable(true)]
		[MergableProperty (false)]
		[PersistenceMode(PersistenceMode.InnerDefaultProperty)]
		[Editor(typeof(System.Web.UI.Design.WebControls.ListItemsCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public UrlParamCollection UrlParameters
		{
			get 
			{
				if (nodeUrlParameters == null) 
				{
					nodeUrlParameters = new UrlParamCollection();
				}
				return nodeUrlParameters;
			}
		}


		/// <summary>
		/// Whether the checkbox should display before node.
		/// </summary>
		[System.ComponentModel.Description("在Node之前是否显示CheckBox")]
		public bool ShowNodeCheckBox
		{
			get{return showNodeCheckBox;}
			// Likewise ShowNodeCheckBox and CheckBoxMember override each other in the order set.
			set{showNodeCheckBox=value;useDBCheckBoxSet=false;}
		}

		/// <summary>
		/// Whether the Node data should contain url,default is false;it abandoned,because the system will judge whether should add url acording to others param.
		/// </summary>
		[System.ComponentModel.BrowsableAttribute(false)]
		[System.ComponentModel.Description("是否加载Url，默认为false;如加载，则必须填UrlPath;一旦填写UrlPath,则ShowNodeUrl自动为真。")]
		public bool ShowNodeUrl
		{
			get{return showNodeUrl;}
			set{showNodeUrl=value;}
		}
		
		/// <summary>
		/// Define which field could be used to judge whether the node should be checked by default.
		/// </summary>
		[System.ComponentModel.Description("显示数据源中定义的CheckBox设置时的字段名，如果设定了这个值，则ShowNodeCheckBox无效。")]
		public string CheckBoxMember
		{
			get{return this.nodeCheckBoxMember;}
			set{this.nodeCheckBoxMember=value;this.useDBCheckBoxSet=true;}
		}

		/// <summary>
		/// Define which field could be used to judge whether the node should be checked manualy.
		/// </summary>
		[System.ComponentModel.Description("数据库中决定是否要打√的定义字段")]
		public string CheckBoxHasCheckedMember
		{
			get{return this.checkBoxHasCheckedMember;}
			set{this.checkBoxHasCheckedMember=value;}
		}
		

		/// <summary>
		/// Build tree .
		/// </summary>
		/// <returns></returns>
		protected Microsoft.Web.UI.WebControls.TreeNodeCollection GetSubNodes(string fatherCode) 
		{
			// Children are rows whose code is one segment longer than fatherCode and starts with
			// it; with CodeLength 3 and father "100", "100101" matches.
			if( this.dataSource!=null )
			{
				string rowFilter=string.Empty;
				if( fatherCode != String.Empty )
				{
					rowFilter= "len(";
					rowFilter+=CodeMember	+")=" + (fatherCode.Length+CodeLength)+ " and " + CodeMember + " like '"+ fatherCode + "%'" ;
				}
				else
				{
					rowFilter="len(" + CodeMember	+")="+CodeLength.ToString()+ " and " + CodeMember + " like '"+fatherCode+"%'" ;
				}
				// The filter and sort are written into the shared DataView itself, so each call
				// replaces the previous filter and leaves this one in place.
				this.dataSource.RowFilter=rowFilter;
				if( this.orderSyntax!=String.Empty)
					this.dataSource.Sort=this.orderSyntax;

				// Returns null, not an empty collection, when nothing matches or there is no data
				// source.
				if(this.dataSource.Count > 0)
				{
					Microsoft.Web.UI.WebControls.TreeNodeCollection nodeCollection = new Microsoft.Web.UI.WebControls.TreeNodeCollection();
					for(int i=0;i<this.dataSource.Count;i++)
					{
						string appendUrl=String.Empty;
						if(this.UrlParameters!=null)
						{
							for(int j=0;j<this.UrlParameters.Count;j++)
							{
								if(j>0)
									appendUrl+="&";
								// A parameter value that names a column is replaced by that column's
								// value for this row, e.g. "id=12&type=3"; any other value is a constant.
								appendUrl+=this.UrlParameters[j].Name+"="+(this.dataSource.Table.Columns.Contains(this.UrlParameters[j].Value)?this.dataSource[i][this.UrlParameters[j].Value].ToString():this.UrlParameters[j].Value);
							}
						}

						string myNodeNavigateUrl=UrlPath;
						if(appendUrl!=string.Empty)
						{
							// The query string is only added when at least one parameter exists; a
							// url column that is empty yields no link at all.
							appendUrl="?"+appendUrl;
							myNodeNavigateUrl+=appendUrl;
						}
						nodeCollection.Add(
							CreateTreeNode(this.dataSource[i][this.CodeMember].ToString(),
							this.dataSource[i][nodeTextMember].ToString(),
							this.useUrlDBPath? 
								(this.dataSource[i][nodeUrlPathMember].ToString()==String.Empty)?
									String.Empty:this.dataSource[i][nodeUrlPathMember].ToString()+appendUrl
							: myNodeNavigateUrl,
							nodeDataMember==string.Empty?string.Empty:this.dataSource[i][nodeDataMember].ToString(),
							this.useDBCheckBoxSet ? 
								//C# replace the vbscript iif function.
								(this.dataSource[i][nodeCheckBoxMember].ToString()=="1"||this.dataSource[i][nodeCheckBoxMember].ToString()=="True")
							: this.showNodeCheckBox,(this.showNodeCheckBox||this.useDBCheckBoxSet) && this.hasCheckBoxHasCheckedMember &&
							(this.dataSource[i][this.checkBoxHasCheckedMember].ToString()=="1"||this.dataSource[i][this.checkBoxHasCheckedMember].ToString()=="True")));
					}
					return nodeCollection;
				}
				else
				{
					return null;
				}
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// 生成节点
		/// </summary>
		/// <param name="code"></param>
		/// <param name="text"></param>
		/// <param name="navigateUrl"></param>
		/// <param name="nodeData"></param>
		/// <param name="checkBox">是否生成CheckBox</param>
		/// <param name="hasChecked">是否被系统选中</param>
		/// <returns></returns>
		protected Microsoft.Web.UI.WebControls.TreeNode CreateTreeNode(string code, string text, string navigateUrl, string nodeData,bool checkBox,bool hasChecked) 
		{
			Microsoft.Web.UI.WebControls.TreeNode node = new Microsoft.Web.UI.WebControls.TreeNode();
			// The node ID is the row's full code, which is then used as fatherCode to find its
			// children.
			node.ID = code;
			node.Text = text;
			node.CheckBox = checkBox;
			node.Checked = hasChecked;
			node.NodeData = nodeData;
			// navigateUrl is attached only when ShowNodeUrl is on and the url is not empty.
			if ( this.ShowNodeUrl && navigateUrl!=string.Empty) 
			{
				node.NavigateUrl = navigateUrl;		       
				node.Target = Target;
			}
			return node;
		}


		/// <summary>
		/// 创建目录树视图对象
		/// </summary>
		/// <returns></returns>
		protected bool BulidTree()
		{
			try
			{
				//Check whether the propertys is set in full.
				if(this.codeMember!=string.Empty&&CheckMemberExistInDataSource(this.CodeMember) &&
					this.dataSource!=null&&
					this.TextMember!=string.Empty&&CheckMemberExistInDataSource(this.nodeTextMember)
				)
				{
					//Init some proper varables.
					if( this.useDBCheckBoxSet && !CheckMemberExistInDataSource(this.nodeCheckBoxMember))
						this.useDBCheckBoxSet=false;
					if( this.useUrlDBPath && !CheckMemberExistInDataSource(this.nodeUrlPathMember))
						this.useUrlDBPath=false;
					if( this.checkBoxHasCheckedMember!=string.Empty && CheckMemberExistInDataSource(this.checkBoxHasCheckedMember))
						this.hasCheckBoxHasCheckedMember=true;

					// An empty view yields no tree and returns false. The filter left by an earlier
					// build is cleared first, so a second DataBind sees every row.
					this.dataSource.RowFilter=String.Empty;
					if (this.dataSource.Count==0) {
						return false;
					}

					Microsoft.Web.UI.WebControls.TreeNodeCollection nodeCollection = GetSubNodes(String.Empty);

					if(nodeCollection == null ) 
					{
						// When no top-level codes of one segment exist, the roots are taken as
						// children of the shortest code's parent.
						nodeCollection = GetSubNodes(GetTreeRoot());
					}
					// put first grade tree node into treeview.
					foreach (Microsoft.Web.UI.WebControls.TreeNode node in nodeCollection) 
					{
						//probing the current node's child nodes;
						AttachNodeCollectionsToTreeNode(node,node.ID);
						// Children are attached before the node is added to Nodes, so each subtree
						// is built depth-first while the view filter is being changed.
						this.Nodes.Add(node);
					}
					return true;
				}
				else
				{
					//if check failure then return nothing.
					return false;
				}
			}
			catch(Exception e)
			{
				// Any exception while building leaves a possibly partial tree and returns false;
				// its message is added to errorMsg.
				this.errorMsg+="<br>"+e.Message;
				return false;
			}
		}
		
		private string GetTreeRoot() 
		{
			string root = String.Empty;
			//get length of seg. and all data,find out which string is the minial value.
			this.dataSource.RowFilter =String.Empty;
			for (int i = 0; i < this.dataSource.Count; i++) 
			{
				if( i==0 )
					root =this.dataSource[i][CodeMember].ToString();
				if(this.dataSource[i][CodeMember].ToString().Length < root.Length)
				{
					root= this.dataSource[i][CodeMember].ToString();
				}
			}
			// A shortest code of one segment or less means the roots already sit at the top level.
			if( root.Length <= codeLength)
				return String.Empty;
			return GetFatherNode(root);
		}

		private String GetFatherNode(String node) 
		{
			// Drops the last segment, e.g. "100101" with length 3 gives "100"; the code must be at
			// least codeLength long.
			return node.Remove(node.Length - codeLength,codeLength);
		}

		/// <summary>
		/// Invoke when use real buildtree code.
		/// </summary>
		/// <returns></returns>
		public String PrintErrorInfo()
		{
			return this.errorMsg;
		}

		/// <summary>
		/// Check the validate of db member.
		/// </summary>
		/// <param name="member"></param>
		/// <returns></returns>
		private bool CheckMemberExistInDataSource(string member)
		{
			if(this.dataSource!=null)
			{
				if(this.dataSource.Table.Columns.IndexOf(member)==-1)
				{
					// Errors accumulate across calls and are never cleared here.
					this.errorMsg+="<br>字段定义错误："+member;
					return false;
				}
				return true;
			}
			else
			{
				this.errorMsg+="<br>数据源没有赋值！";
				return false;
			}
		}

		/// <summary>
		/// Bind Tree
		/// </summary>
		public override void DataBind()
		{
			// The tree is rebuilt from an empty Nodes before the base binding, so binding twice
			// gives the same tree.
			this.Nodes.Clear();
			BulidTree();
			base.DataBind ();
		}
		protected void AttachNodeCollectionsToTreeNode(Microsoft.Web.UI.WebControls.TreeNode node , string nodeCode) 
		{
			Microsoft.Web.UI.WebControls.TreeNodeCollection nodeCollection = GetSubNodes(nodeCode);

			if (nodeCollection != null) 
			{
				// add subnode of this tree node.
				foreach (Microsoft.Web.UI.WebControls.TreeNode childNode in nodeCollection) 
				{
					//recursly call this funtion and add its child node.
					AttachNodeCollectionsToTreeNode(childNode,childNode.ID);
					node.Nodes.Add(childNode);
				}
			}

		}

	}

	#region URL parameters definitions
	/// <summary>
	/// URL parameter
	/// </summary>
	public class UrlParam
	{
		private string paramName;
		private string paramValue;
		/// <summary>
		/// Constructor
		/// </summary>
		public UrlParam()
		{
			
		}
		/// <summary>
		/// The Construct should conform to:?Name[0]=Value[0]&Name[1]=Value[1]
		/// </summary>
		[System.ComponentModel.Description("将构造?Name[0]=Value[0]&Name[1]=Value[1]..这样的串")]
		public string Name
		{
			get{return paramName;}
			set{paramName=value;}
		}

		/// <summary>
		/// The Construct should conform to:?Name[0]=Value[0]&Name[1]=Value[1]
		/// </summary>
		[System.ComponentModel.Description("将构造?Name[0]=Value[0]&Name[1]=Value[1]..这样的串，Value可以是常量、数据库字段（将被值替代）、可用Des/Md5加密")]
		public string Value
		{
			get{return paramValue;}
			set{paramValue=value;}
		}
	}
	#endregion

}
