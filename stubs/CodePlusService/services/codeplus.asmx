<%@ WebService Language="C#" Class="CodePlusService" %>
// Stand-in for the program's online service (not part of the product): the nine SOAP RPC methods
// that CodePlusOnNet calls, doing the work in memory for as long as the host runs.
using System;
using System.Collections;
using System.Configuration;
using System.Text;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;

[WebService(Namespace = "http://www.snippetshare.example/services/")]
[WebServiceBinding(Name = "CodePlusSoap", Namespace = "http://www.snippetshare.example/services/")]
[SoapRpcService]
public class CodePlusService : WebService
{
	class Code
	{
		public int Id;
		public string CataLogCode, CodeText, Title, Lang, Condition, OS, KeyWord, Info, Content, FilePath, UserName;
		public byte Type, State;
		public DateTime Datetime;
	}

	static readonly Hashtable users = new Hashtable();
	static readonly ArrayList codes = new ArrayList();
	static int lastId;

	static string MD5(string text)
	{
		byte[] hash = System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
		return BitConverter.ToString(hash).Replace("-", string.Empty);
	}

	static bool Valid(string userName, string hashPassWord)
	{
		lock (users)
		{
			string hash = (string)users[userName ?? string.Empty];
			return hash != null && string.Equals(hash, hashPassWord, StringComparison.OrdinalIgnoreCase);
		}
	}

	static Code Find(int codeId, string userName)
	{
		foreach (Code c in codes)
			if (c.Id == codeId && c.UserName == userName)
				return c;
		return null;
	}

	[WebMethod]
	public string GetLastVersion()
	{
		return ConfigurationManager.AppSettings["LastVersion"];
	}

	[WebMethod]
	public bool CheckUserExist(string userName)
	{
		lock (users) return users.ContainsKey(userName ?? string.Empty);
	}

	[WebMethod]
	public bool CreateNewUser(string userName, string passWord, string trueName, string nickName, string sex, string qq, string email)
	{
		lock (users)
		{
			if (string.IsNullOrEmpty(userName) || users.ContainsKey(userName))
				return false;
			users[userName] = MD5(passWord);
			return true;
		}
	}

	[WebMethod]
	public bool CheckIn(string userName, string hashPassWord, string sessionID)
	{
		return Valid(userName, hashPassWord);
	}

	[WebMethod]
	public bool ShareCode(string cataLogCode, string code, string title, string lang, string condition, string oS, string keyWord, string info, string content, string filePath, byte type, string userName, string hashPassWord, string sessionID)
	{
		if (!Valid(userName, hashPassWord))
			return false;
		lock (users)
		{
			Code c = new Code();
			c.Id = ++lastId;
			c.CataLogCode = cataLogCode; c.CodeText = code; c.Title = title; c.Lang = lang; c.Condition = condition;
			c.OS = oS; c.KeyWord = keyWord; c.Info = info; c.Content = content; c.FilePath = filePath;
			c.Type = type; c.UserName = userName; c.Datetime = DateTime.Now;
			codes.Add(c);
			return true;
		}
	}

	[WebMethod]
	public string GetCodeCatalog(string userName, string hashPassWord, string sessionID)
	{
		if (!Valid(userName, hashPassWord))
			return string.Empty;
		XmlDocument doc = new XmlDocument();
		XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("Catalogs"));
		ArrayList seen = new ArrayList();
		lock (users)
			foreach (Code c in codes)
				if (c.UserName == userName && !seen.Contains(c.CataLogCode))
				{
					seen.Add(c.CataLogCode);
					XmlElement e = (XmlElement)root.AppendChild(doc.CreateElement("Catalog"));
					e.SetAttribute("Code", c.CataLogCode);
				}
		return doc.OuterXml;
	}

	[WebMethod]
	public string GetCatalogCodeList(string cataLogCode, byte state, string userName, string hashPassWord, string sessionID)
	{
		if (!Valid(userName, hashPassWord))
			return string.Empty;
		XmlDocument doc = new XmlDocument();
		XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("Codes"));
		lock (users)
			foreach (Code c in codes)
				if (c.UserName == userName && c.CataLogCode == cataLogCode && c.State == state)
				{
					XmlElement e = (XmlElement)root.AppendChild(doc.CreateElement("Code"));
					string[,] fields = {
						{ "Id", c.Id.ToString() }, { "Code", c.CodeText }, { "Title", c.Title }, { "Lang", c.Lang },
						{ "Condition", c.Condition }, { "OS", c.OS }, { "KeyWords", c.KeyWord }, { "Info", c.Info },
						{ "Content", c.Content }, { "FilePath", c.FilePath }, { "Type", c.Type.ToString() },
						{ "State", c.State.ToString() }, { "UserName", c.UserName }, { "Datetime", c.Datetime.ToString("yyyy-MM-dd HH:mm:ss") } };
					for (int i = 0; i < fields.GetLength(0); i++)
						e.AppendChild(doc.CreateElement(fields[i, 0])).InnerText = fields[i, 1] ?? string.Empty;
				}
		return doc.OuterXml;
	}

	[WebMethod]
	public bool UpdateCodeState(int codeId, byte state, string userName, string hashPassWord, string sessionID)
	{
		if (!Valid(userName, hashPassWord))
			return false;
		lock (users)
		{
			Code c = Find(codeId, userName);
			if (c == null)
				return false;
			c.State = state;
			return true;
		}
	}

	[WebMethod]
	public bool DeleteCode(int codeId, string userName, string hashPassWord, string sessionID)
	{
		if (!Valid(userName, hashPassWord))
			return false;
		lock (users)
		{
			Code c = Find(codeId, userName);
			if (c == null)
				return false;
			codes.Remove(c);
			return true;
		}
	}
}
