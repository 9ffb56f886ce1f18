/*
 * Reads the current user's Internet Explorer proxy from the registry, creates and edits
 * CodePlus.exe.config beside the executable, and provides DES encryption to hex text and MD5
 * hashing. CreateAppConfigFile writes the default appSettings entries that AppConfigSet and
 * AppConfigGet later find by their key attribute, so the file has to exist before either of them
 * is used. AppConfigSet throws when the file or key is missing, while AppConfigGet returns an
 * empty string instead. DESEncrypt and DESDecrypt reverse each other when both are given the same
 * key.
 */
using System;
using System.Xml;
using System.Data;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Web.Security;
using System.Security.Cryptography;
using System.IO;
using System.Text;

namespace RALLANOR.CodePlus
{
    public class GlobalSetting
    {
        #region 属性

        /// <summary>
        /// Opens the Internet Settings key under HKEY_CURRENT_USER on every read and builds a new
        /// IEProxy from ProxyEnable and ProxyServer, so changes to the system settings show up on
        /// the next access.
        /// </summary>
        public static IEProxy IEProxySetting
        {
            get
            {
                RegistryKey myRegistry = Registry.CurrentUser;
                string strRegPath = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings";
                RegistryKey key = myRegistry.OpenSubKey(strRegPath, true);
                IEProxy ieProxy;

                // Convert.ToString turns a missing value into an empty string, so the proxy counts
                // as enabled only when the stored value reads exactly "1".
                ieProxy.Enable = (Convert.ToString(key.GetValue("ProxyEnable")) == "1") ? true : false;
                string strProxy = Convert.ToString(key.GetValue("ProxyServer"));
                // Only a single host:port pair is parsed: "proxy.local:8080" gives Server
                // "proxy.local" and Port 8080. An empty value, a bare host, or a per-protocol list
                // with more colons falls back to an empty server and port 0, and a non-numeric
                // port makes int.Parse throw.
                string[] tempArray = strProxy.Split(':');
                if (tempArray.Length == 2)
                {
                    ieProxy.Server = tempArray[0];
                    ieProxy.Port = int.Parse(tempArray[1]);
                }
                else
                {
                    ieProxy.Server = string.Empty;
                    ieProxy.Port = 0;
                }
                key.Close();

                return ieProxy;
            }
        }

        #endregion


        #region IE Proxy 结构体

        /// <summary>
        /// Plain value holder; IEProxySetting assigns all three fields on both branches, which C#
        /// requires before the local struct can be returned.
        /// </summary>
        public struct IEProxy
        {
            public bool Enable;
            public string Server;
            public int Port;
        }

        #endregion


        #region 公共方法

        /// <summary>
        /// Creates the config file, or truncates an existing one, with GB2312 encoding and these
        /// defaults: custom proxy off, follow the system proxy, the default service host, an empty
        /// proxy with port 0, and the four SQL entries all set to "true".
        /// </summary>
        public static void CreateAppConfigFile()
        {
            XmlTextWriter writerText = new XmlTextWriter(Application.StartupPath + "\\CodePlus.exe.config", System.Text.Encoding.GetEncoding("GB2312"));
            writerText.Formatting = Formatting.Indented;
            writerText.WriteStartDocument();

            writerText.WriteStartElement("configuration");
            writerText.WriteStartElement("appSettings");
            writerText.WriteStartElement("add");
            writerText.WriteAttributeString("key", "EnableCustomProxy");
            writerText.WriteAttributeString("value", "false");
            writerText.WriteEndElement();
            writerText.WriteStartElement("add");
            writerText.WriteAttributeString("key", "SameAsInternetSettings");
            writerText.WriteAttributeString("value", "true");
            writerText.WriteEndElement();
            writerText.WriteStartElement("add");
            writerText.WriteAttributeString("key", "InternetServicesUri");
            writerText.WriteAttributeString("value", "www.snippetshare.example");
            writerText.WriteEndElement();
            writerText.WriteStartElement("add");
            writerText.WriteAttributeString("key", "Proxy");
            writerText.WriteAttributeString("value", "");
            writerText.WriteEndElement();
            writerText.WriteStartElement("add");
            writerText.WriteAttributeString("key", "ProxyPort");
            writerText.WriteAttributeString("value", "0");
            writerText.WriteEndElement();

            writerText.WriteStartElement("add");
            writerText.WriteAttributeString("key", "LinkLocalSQLServer");
            writerText.WriteAttributeString("value", "true");
            writerText.WriteEndElement();
            writerText.WriteStartElement("add");
            writerText.WriteAttributeString("key", "RemoteSQLServerUri");
            writerText.WriteAttributeString("value", "true");
            writerText.WriteEndElement();
            writerText.WriteStartElement("add");
            writerText.WriteAttributeString("key", "RemoteSQLServerUser");
            writerText.WriteAttributeString("value", "true");
            writerText.WriteEndElement();
            writerText.WriteStartElement("add");
            writerText.WriteAttributeString("key", "RemoteSQLServerPWD");
            writerText.WriteAttributeString("value", "true");
            writerText.WriteEndElement();

            // The two end calls close appSettings and then configuration, matching the two start
            // calls above.
            writerText.WriteEndElement();
            writerText.WriteEndElement();
            writerText.WriteEndDocument();
            writerText.Flush();
            writerText.Close();
        }

        /// <summary>
        /// Reloads the whole file, sets the value attribute of the first add element anywhere in
        /// the document whose key matches, and saves it back, so every call does a full read and
        /// write.
        /// </summary>
        public static void AppConfigSet(string key, string newValue)
        {
            string xmlPath = "//add[@key='" + key + "']";

            XmlDocument myXmlDoc;
            XmlNode xnode;
            myXmlDoc = new XmlDocument();

            myXmlDoc.Load(Application.StartupPath + "\\CodePlus.exe.config");
            xnode = myXmlDoc.SelectSingleNode(xmlPath);
            // If no add element matches, xnode is null and this line throws NullReferenceException
            // before anything is saved.
            xnode.Attributes["value"].Value = newValue;
            myXmlDoc.Save(Application.StartupPath + "\\CodePlus.exe.config");
        }

        /// <summary>
        /// Does the same lookup as AppConfigSet without saving. Any failure, such as a missing
        /// file, an unknown key or an absent value attribute, returns an empty string, so callers
        /// cannot tell a missing key from an empty value.
        /// </summary>
        public static string AppConfigGet(string key)
        {
            try
            {
                string xmlPath = "//add[@key='" + key + "']";
                XmlDocument myXmlDoc;
                XmlNode xnode;
                myXmlDoc = new XmlDocument();
                myXmlDoc.Load(Application.StartupPath + "\\CodePlus.exe.config");
                xnode = myXmlDoc.SelectSingleNode(xmlPath);
                return xnode.Attributes["value"].Value;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Encodes the text with the system default code page, encrypts it with DES using the ASCII
        /// bytes of sKey as both key and IV, and returns uppercase hex, two characters per byte.
        /// sKey must be 8 ASCII characters or setting Key throws. Under the provider's default CBC
        /// mode and PKCS7 padding, a 5-byte input pads to 8 bytes and returns 16 hex characters.
        /// </summary>
        public static string DESEncrypt(string pToEncrypt, string sKey)
        {
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();

            byte[] inputByteArray = Encoding.Default.GetBytes(pToEncrypt);
            des.Key = Encoding.ASCII.GetBytes(sKey);
            des.IV = Encoding.ASCII.GetBytes(sKey);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            // FlushFinalBlock writes the padded last block; without it the final bytes would never
            // reach ms.
            cs.FlushFinalBlock();
            StringBuilder ret = new StringBuilder();
            foreach (byte b in ms.ToArray())
            {
                ret.AppendFormat("{0:X2}", b);
            }

            return ret.ToString();
        }

        /// <summary>
        /// Parses hex pairs back into bytes, decrypts with the same key-as-IV setup, and decodes
        /// with the default code page. A trailing odd hex digit is dropped. A wrong key or altered
        /// text normally fails padding removal and throws CryptographicException at
        /// FlushFinalBlock.
        /// </summary>
        public static string DESDecrypt(string pToDecrypt, string sKey)
        {
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();

            byte[] inputByteArray = new byte[pToDecrypt.Length / 2];
            for (int x = 0; x < pToDecrypt.Length / 2; x++)
            {
                // Each pair is read as base 16, so "3F" becomes byte 63.
                inputByteArray[x] = Convert.ToByte(pToDecrypt.Substring(x * 2, 2), 16);
            }

            des.Key = Encoding.ASCII.GetBytes(sKey);
            des.IV = Encoding.ASCII.GetBytes(sKey);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();

            return Encoding.Default.GetString(ms.ToArray());
        }

        /// <summary>
        /// Returns the MD5 digest of the string as 32 uppercase hex characters, computed by the
        /// ASP.NET forms authentication helper.
        /// </summary>
        public static string MD5(string stoEncrypt)
        {
            return FormsAuthentication.HashPasswordForStoringInConfigFile(stoEncrypt, "md5");
        }

        #endregion

    }
}
