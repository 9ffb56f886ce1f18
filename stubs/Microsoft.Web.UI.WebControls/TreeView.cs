// Stand-in for the IE Web Controls TreeView, which no package registry serves. It holds only the
// members DBTreeView uses and renders the tree as plain HTML: nested lists, links with their
// target, and checkboxes checked or not.
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.Web.UI.WebControls
{
	public class TreeView : WebControl
	{
		private TreeNodeCollection nodes = new TreeNodeCollection();
		private string target = string.Empty;

		public TreeView() : base(HtmlTextWriterTag.Div)
		{
		}

		public TreeNodeCollection Nodes
		{
			get { return nodes; }
		}

		public string Target
		{
			get { return target; }
			set { target = value; }
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			RenderNodes(writer, nodes);
		}

		private void RenderNodes(HtmlTextWriter writer, TreeNodeCollection list)
		{
			if (list.Count == 0)
				return;
			writer.RenderBeginTag(HtmlTextWriterTag.Ul);
			foreach (TreeNode node in list)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_" + node.ID);
				writer.RenderBeginTag(HtmlTextWriterTag.Li);
				if (node.CheckBox)
				{
					writer.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
					writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID + ":" + node.ID);
					if (node.Checked)
						writer.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
					writer.RenderBeginTag(HtmlTextWriterTag.Input);
					writer.RenderEndTag();
				}
				if (!string.IsNullOrEmpty(node.NavigateUrl))
				{
					writer.AddAttribute(HtmlTextWriterAttribute.Href, node.NavigateUrl);
					if (!string.IsNullOrEmpty(node.Target))
						writer.AddAttribute(HtmlTextWriterAttribute.Target, node.Target);
					writer.RenderBeginTag(HtmlTextWriterTag.A);
				}
				else
					writer.RenderBeginTag(HtmlTextWriterTag.Span);
				writer.WriteEncodedText(node.Text ?? string.Empty);
				writer.RenderEndTag();
				RenderNodes(writer, node.Nodes);
				writer.RenderEndTag();
			}
			writer.RenderEndTag();
		}
	}

	public class TreeNode
	{
		private TreeNodeCollection nodes = new TreeNodeCollection();

		public string ID;
		public string Text;
		public bool CheckBox;
		public bool Checked;
		public string NodeData;
		public string NavigateUrl;
		public string Target;

		public TreeNodeCollection Nodes
		{
			get { return nodes; }
		}
	}

	public class TreeNodeCollection : IEnumerable
	{
		private ArrayList list = new ArrayList();

		public int Count
		{
			get { return list.Count; }
		}

		public TreeNode this[int index]
		{
			get { return (TreeNode)list[index]; }
		}

		public void Add(TreeNode node)
		{
			list.Add(node);
		}

		public void Clear()
		{
			list.Clear();
		}

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}
	}
}
