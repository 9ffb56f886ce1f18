/*
 * Covers GlobalSetting's config and crypto helpers. CreateAppConfigFile rewrites the file with
 * defaults, AppConfigGet and AppConfigSet read and change single keys, and DES keys are the first
 * eight characters of an MD5 string, the same way SqlStandIn stores the login.
 */
using System.IO;
using System.Windows.Forms;
using RALLANOR.CodePlus;
using Xunit;

namespace CodePlus.Tests
{
    [Collection("CodePlus.exe.config")]
    public class GlobalSettingTests
    {
        [Fact]
        public void ConfigFile_WrittenThenChangedAndRead()
        {
            GlobalSetting.CreateAppConfigFile();
            Assert.Equal("www.snippetshare.example", GlobalSetting.AppConfigGet("InternetServicesUri"));
            Assert.Equal("true", GlobalSetting.AppConfigGet("LinkLocalSQLServer"));
            GlobalSetting.AppConfigSet("Proxy", "proxy.example");
            Assert.Equal("proxy.example", GlobalSetting.AppConfigGet("Proxy"));
            // An unknown key reads as an empty string, not null.
            Assert.Equal(string.Empty, GlobalSetting.AppConfigGet("NoSuchKey"));
            // Rewrites the defaults so the Proxy value does not remain in the file.
            GlobalSetting.CreateAppConfigFile();
        }

        [Fact]
        public void DES_RoundTripsWithTheMD5DerivedKey()
        {
            string key = GlobalSetting.MD5("127.0.0.1,14330").Substring(0, 8);
            string secret = GlobalSetting.DESEncrypt("sa密码", key);
            // The ciphertext is upper-case hex.
            Assert.Matches("^[0-9A-F]+$", secret);
            Assert.Equal("sa密码", GlobalSetting.DESDecrypt(secret, key));
            // A key derived from a different MD5 input gives a different ciphertext.
            Assert.NotEqual(secret, GlobalSetting.DESEncrypt("sa密码", GlobalSetting.MD5("other").Substring(0, 8)));
        }
    }
}
