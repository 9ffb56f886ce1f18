/*
 * Checks the RallaNor web controls in two ways. It fetches the hosted example page and matches the
 * rendered HTML, and it binds a DBTreeView and a UrlParamCollection in-process. Get decodes HTML
 * entities across the whole response, so expected strings use plain quotes and characters. Regular
 * expressions find attribute values, and Hidden pulls the page's hidden state fields so a postback
 * can be replayed with UploadValues.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using RallaNor.Web.UI.WebControls;
using Xunit;

namespace CodePlus.Tests
{
    /// <summary>The web controls on the example page that test.sh hosts on 127.0.0.1:8080, and in-process.</summary>
    public class WebControlsTests
    {
        private const string PageUrl = "http://127.0.0.1:8080/webcontrols/Default.aspx";

        private static string Get(string url)
        {
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                return WebUtility.HtmlDecode(client.DownloadString(url));
            }
        }

        private static string Hidden(string page, string name)
        {
            // Returns an empty string when the field is not found, since an unmatched group's
            // Value is empty.
            return Regex.Match(page, "id=\"" + name + "\" value=\"([^\"]*)\"").Groups[1].Value;
        }

        [Fact]
        public void Button_ValidatesConfirmsShowsWaitTextAndPostsBack()
        {
            string page = Get(PageUrl);
            // Submit's handler chains client validation, a confirm prompt, the wait text and
            // disabling, then the postback.
            string onclick = Regex.Match(page, "name=\"btnSubmit\"[^>]*onclick=\"([^\"]*)\"").Groups[1].Value;
            Assert.Equal("if (typeof(Page_ClientValidate) == 'function') { if (Page_ClientValidate('') == false) { return false; }} "
                + "if (confirm('确定提交吗？') == false){return false;}this.value = '提交中...';this.disabled = true;__doPostBack('btnSubmit','');", onclick);
            onclick = Regex.Match(page, "name=\"btnCancel\"[^>]*onclick=\"([^\"]*)\"").Groups[1].Value;
            // Cancel's handler keeps only the wait text, the disabling and the postback.
            Assert.Equal("this.value = '提交中...';this.disabled = true;__doPostBack('btnCancel','');", onclick);
        }

        [Fact]
        public void DatePicker_RendersTheButtonForEachLimitAndItsScript()
        {
            string page = Get(PageUrl);
            // Each picker renders a text box named after its id plus $txt, and the after-limit
            // picker's box is read-only.
            Assert.Contains("<input type=\"text\" name=\"dpRange$txt\" id=\"dpRange_txt\"", page);
            Assert.Contains("<input type=\"text\" name=\"dpAfter$txt\" id=\"dpAfter_txt\" readonly=\"readonly\"", page);
            // The show call differs per limit: a fixed start and end, today plus six days, no
            // bounds, or today only with the second flag false.
            Assert.Contains("onclick=\"g_Calendar.show(event,'dpRange_txt',true,'yyyy-mm-dd',new Date(2004,0,1),new Date(2004,11,31)); return false;\"", page);
            Assert.Contains("onclick=\"g_Calendar.show(event,'dpAfter_txt',true,'yyyy-mm-dd', new Date(),new Date().addDays(6)); return false;\"", page);
            Assert.Contains("onclick=\"g_Calendar.show(event,'dpAny_txt',true, 'yyyy-mm-dd'); return false;\"", page);
            Assert.Contains("onclick=\"g_Calendar.show(event,'dpToday_txt',false,'yyyy-mm-dd', new Date()); return false;\"", page);
            Assert.Contains("onmouseout=\"if (timeoutDelay) calendarTimeout();\"", page);
            Assert.Contains("src=\"/webctrl_client/DatePicker/images/DatePicker.gif\"", page);

            // The calendar script is emitted once, even though several pickers share the page.
            Assert.Equal(1, Regex.Matches(page, "var g_Calendar").Count);
            Assert.Contains("weeks: [\"Su\",\"Mo\",\"Tu\",\"We\",\"Th\",\"Fr\",\"Sa\"]", page);
            Assert.Contains("\"January\",\"February\"", page);
            Assert.Contains("upImg: \"/webctrl_client/DatePicker/images/up.gif\"", page);
            Assert.Contains(".calendar-off {", page);
            // None of these lower-case setting names may remain anywhere in the rendered page.
            foreach (string token in new[] { "setweeklanguage", "setmonthlanguage", "upimage", "downimage" })
                Assert.DoesNotContain(token, page);
            using (WebClient client = new WebClient())
                Assert.Equal("GIF89a", Encoding.ASCII.GetString(client.DownloadData("http://127.0.0.1:8080/webctrl_client/DatePicker/images/up.gif"), 0, 6));
        }

        [Fact]
        public void DBTreeView_NestsByCodeSegmentWithLinksAndCheckboxes()
        {
            string page = Get(PageUrl);
            string tree = Regex.Match(page, "<div id=\"tree\">.*?</div>", RegexOptions.Singleline).Value;
            // Nodes nest by three-digit code segments: 100100 and 100101 sit under 100, and 200
            // follows as a sibling of 100.
            Assert.Matches("(?s)<li id=\"tree_100\">.*?<ul>\\s*<li id=\"tree_100100\">.*?<li id=\"tree_100101\">.*?</ul></li><li id=\"tree_200\">", tree);
            Assert.Contains("<a href=\"Node.aspx?code=100100&title=新建\" target=\"_blank\">新建</a>", tree);
            Assert.Contains("<input type=\"checkbox\" name=\"tree:100100\" checked=\"checked\" />", tree);
            Assert.Contains("<input type=\"checkbox\" name=\"tree:100\" />", tree);
        }

        [Fact]
        public void Postback_KeepsEachPickedDateNormalised()
        {
            string page = Get(PageUrl);
            NameValueCollection form = new NameValueCollection();
            form["__VIEWSTATE"] = Hidden(page, "__VIEWSTATE");
            form["__EVENTVALIDATION"] = Hidden(page, "__EVENTVALIDATION");
            form["__EVENTTARGET"] = "btnSubmit";
            form["__EVENTARGUMENT"] = "";
            // Dates posted with leading zeros come back without them, both in the box and in the
            // label.
            form["dpRange$txt"] = "2004-01-05";
            form["dpAfter$txt"] = "2004-01-06";
            using (WebClient client = new WebClient())
            {
                string posted = Encoding.UTF8.GetString(client.UploadValues(PageUrl, form));
                Assert.Contains("<input type=\"text\" value=\"2004-1-5\" name=\"dpRange$txt\"", posted);
                Assert.Contains("<span id=\"lblPosted\">已提交：2004-1-5</span>", posted);
                Assert.Contains("<input type=\"text\" value=\"2004-1-6\" name=\"dpAfter$txt\"", posted);
            }
        }

        [Fact]
        public void DBTreeView_WithTwoSegmentRoots_StartsBelowTheirParent_AndRebindsWithConstantUrlParameters()
        {
            DataTable codes = new DataTable();
            codes.Columns.Add("Code");
            codes.Columns.Add("Title");
            // With no three-digit root, the six-digit codes become the top-level nodes, and A1
            // nests under A.
            codes.Rows.Add("100100", "A");
            codes.Rows.Add("100100100", "A1");
            codes.Rows.Add("100101", "B");
            DBTreeView tree = new DBTreeView();
            tree.CodeMember = "Code";
            tree.TextMember = "Title";
            tree.DataSource = new DataView(codes);
            tree.DataBind();
            Assert.Equal(2, tree.Nodes.Count);
            Assert.Equal(new[] { "100100", "100101" }, new[] { tree.Nodes[0].ID, tree.Nodes[1].ID });
            Assert.Equal("A1", tree.Nodes[0].Nodes[0].Text);
            // Without a UrlPath the nodes get no NavigateUrl.
            Assert.Null(tree.Nodes[0].NavigateUrl);

            tree.UrlPath = "Node.aspx";
            // A Value that names a column (Code) takes the row's value, while one that does not
            // (menu) is used as is. Rebinding replaces the nodes rather than adding to them, so
            // the count stays at two.
            tree.UrlParameters.Add(new UrlParam { Name = "code", Value = "Code" });
            tree.UrlParameters.Add(new UrlParam { Name = "from", Value = "menu" });
            tree.DataBind();
            Assert.Equal(2, tree.Nodes.Count);
            Assert.Equal("Node.aspx?code=100101&from=menu", tree.Nodes[1].NavigateUrl);
        }

        [Fact]
        public void UrlParamCollection_RemoveOutOfRangeRemoveItemAndClone()
        {
            UrlParamCollection list = new UrlParamCollection();
            UrlParam a = new UrlParam { Name = "a", Value = "A" }, b = new UrlParam { Name = "b", Value = "B" };
            list.Add(a);
            list.Add(b);
            // Remove by index ignores indexes outside the list.
            list.Remove(2);
            list.Remove(-1);
            Assert.Equal(2, list.Count);
            // Clone gives a separate list holding the same UrlParam objects, so removing from the
            // original leaves the copy intact.
            UrlParamCollection copy = (UrlParamCollection)list.Clone();
            list.RemoveItem(a);
            Assert.Same(b, list[0]);
            Assert.Equal(2, copy.Count);
            Assert.Same(a, copy[0]);
        }
    }
}
