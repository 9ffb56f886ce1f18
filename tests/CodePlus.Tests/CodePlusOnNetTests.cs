using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RALLANOR.CodePlus;
using RALLANOR.CodePlus.WebServices;
using Xunit;

namespace CodePlus.Tests
{
    /// <summary>CodePlusOnNet against the online service stand-in that test.sh hosts on 127.0.0.1:8080.</summary>
    [Collection("CodePlus.exe.config")]
    public class CodePlusOnNetTests
    {
        private readonly CodePlusOnNet service;
        /// <summary>
        /// Ten hex characters of a new Guid give each test instance a user name the service has not
        /// seen. The first CheckUserExist assertion relies on this.
        /// </summary>
        private readonly string user = "u" + Guid.NewGuid().ToString("N").Substring(0, 10);

        public CodePlusOnNetTests()
        {
            SqlStandIn.Configure();
            GlobalSetting.AppConfigSet("InternetServicesUri", "127.0.0.1:8080");
            service = new CodePlusOnNet();
        }

        [Fact]
        public void GetLastVersion_GivesTheServiceVersion()
        {
            // The client builds its Url from the InternetServicesUri host and port.
            Assert.Equal("http://127.0.0.1:8080/services/codeplus.asmx", service.Url);
            Assert.Equal("1.0.0.1", service.GetLastVersion());
        }

        [Fact]
        public void CheckLastVersion_OfADeadService_ShowsTheFailureAndKeepsRunning()
        {
            // Points the client at port 1 on loopback, where no service is expected, so the
            // version check fails.
            GlobalSetting.AppConfigSet("InternetServicesUri", "127.0.0.1:1");
            About about = new About();
            about.frmMain = new Default();
            // CheckLastVersion is private, so it is reached through reflection. It does not return
            // until its failure box is closed, so it runs on its own thread while this one looks
            // for the box.
            Thread check = new Thread(() => typeof(About).GetMethod("CheckLastVersion", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(about, null));
            check.Start();
            Form box = null;
            // Polls for up to 20 seconds (200 × 100 ms) for an open form with the failure title.
            for (int i = 0; i < 200 && box == null; i++)
            {
                Thread.Sleep(100);
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    if (form.Text == "失败")
                        box = form;
            }
            Assert.NotNull(box);
            // Close is marshalled to the thread that owns the box. Join then confirms that
            // CheckLastVersion returned within 5 seconds.
            box.Invoke(new MethodInvoker(box.Close));
            Assert.True(check.Join(5000));
        }

        [Fact]
        public void Users_CreateExistCheckIn()
        {
            Assert.False(service.CheckUserExist(user));
            Assert.True(service.CreateNewUser(user, "密码1", "张三", "三", "男", "10000", "a@b.example"));
            Assert.True(service.CheckUserExist(user));
            // A second CreateNewUser with the same name fails.
            Assert.False(service.CreateNewUser(user, "other", "", "", "", "", ""));
            // CheckIn takes the MD5 of the password, not the plain text.
            Assert.True(service.CheckIn(user, GlobalSetting.MD5("密码1"), "s1"));
            Assert.False(service.CheckIn(user, GlobalSetting.MD5("other"), "s1"));
        }

        [Fact]
        public void Codes_ShareListUpdateDelete()
        {
            string hash = GlobalSetting.MD5("pw");
            // Sharing fails while the user does not exist.
            Assert.False(service.ShareCode("001", "c", "标题", "C#", "", "Linux", "k", "i", "x", "", 1, user, hash, "s"));
            Assert.True(service.CreateNewUser(user, "pw", "", "", "", "", ""));
            Assert.True(service.ShareCode("001", "c", "存储过程生成", "C#", "无", "Linux", "sql", "说明", "select 1", "a.cs", 1, user, hash, "s"));
            Assert.Contains("<Catalog Code=\"001\" />", service.GetCodeCatalog(user, hash, "s"));
            string list = service.GetCatalogCodeList("001", 0, user, hash, "s");
            Assert.Contains("<Title>存储过程生成</Title>", list);
            int id = int.Parse(System.Text.RegularExpressions.Regex.Match(list, "<Id>(\\d+)</Id>").Groups[1].Value);
            Assert.True(service.UpdateCodeState(id, 2, user, hash, "s"));
            // After state 2, the list for state 0 holds no code and the list for state 2 does.
            Assert.DoesNotContain("<Code>", service.GetCatalogCodeList("001", 0, user, hash, "s"));
            Assert.Contains("<State>2</State>", service.GetCatalogCodeList("001", 2, user, hash, "s"));
            Assert.False(service.DeleteCode(id, user, GlobalSetting.MD5("wrong"), "s"));
            Assert.True(service.DeleteCode(id, user, hash, "s"));
            Assert.False(service.DeleteCode(id, user, hash, "s"));
            Assert.DoesNotContain("<Code>", service.GetCatalogCodeList("001", 2, user, hash, "s"));
        }
    }
}
