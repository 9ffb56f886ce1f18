/*
 * Calls each business-layer operation on guest book types and messages in turn against a live
 * database, printing every return value and the lists read back. It creates types, finds one id by
 * name, toggles and renames that type, then adds messages to it, replies to one, deletes one, and
 * finally deletes the type. Later steps depend on earlier ones: the id from FirstId and the
 * message taken from GetMostNewList feed the calls that follow.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using RallaNor.CodePlus.Web.BLL;
using RallaNor.CodePlus.Web.Model;

namespace GuestBookExample
{
	/// <summary>
	/// 留言本示例：对SQL Server(或其替身)上装有GuestBook.sql的GuestBook库调用业务层的每项功能
	/// </summary>
	class Program
	{
		static void Main()
		{
			GuestBookType types = new GuestBookType();
			Console.WriteLine("CreateType(站务): " + types.CreateType("站务", true));
			Console.WriteLine("CreateType(闲聊): " + types.CreateType("闲聊", false));
			Console.WriteLine("CreateType(空名称): " + types.CreateType(string.Empty, true));
			Console.WriteLine("CreateType(站务, 重名): " + types.CreateType("站务", true));
			PrintTypes("GetAllType", types.GetAllType());
			PrintTypes("GetActiveType", types.GetActiveType());
			// FirstId returns 0 when no row has the name, and the later calls then run with id 0.
			int id = FirstId(types.GetAllType(), "闲聊");
			Console.WriteLine("ChangeActivity(" + id + "): " + types.ChangeActivity(id));
			PrintTypes("GetActiveType", types.GetActiveType());
			Console.WriteLine("ModifyTypeName(" + id + ", 灌水): " + types.ModifyTypeName(id, "灌水"));
			GuestBookTypeInfo info = types.GetGuestBookTypeInfo(id);
			Console.WriteLine("GetGuestBookTypeInfo(" + id + "): " + info.Id + " " + info.Name + " Active=" + info.Active);

			GuestBook book = new GuestBook(id);
			Console.WriteLine("CreateGuestBookInfo(你好): " + book.CreateGuestBookInfo("小明", "你好", "第一条留言", "127.0.0.1"));
			Console.WriteLine("CreateGuestBookInfo(再见): " + book.CreateGuestBookInfo("小红", "再见", "第二条留言", "127.0.0.2"));
			Console.WriteLine("CreateGuestBookInfo(空标题): " + book.CreateGuestBookInfo("小红", string.Empty, "内容", "127.0.0.2"));
			PrintMessages("GetTypedGuestBook", book.GetTypedGuestBook());
			PrintMessages("GetMostNewList", book.GetMostNewList());
			// Takes the entry at index 1 of the newest list, so at least two messages must exist
			// or the indexer throws.
			int first = ((GuestBookInfo)book.GetMostNewList()[1]).Id;
			Console.WriteLine("Reply(" + first + "): " + book.Reply(first, "欢迎光临", "站长"));
			PrintMessages("GetTypedGuestBook", book.GetTypedGuestBook());
			Console.WriteLine("DeleteGuestBookInfo(" + first + "): " + book.DeleteGuestBookInfo(first));
			PrintMessages("GetMostNewList", book.GetMostNewList());
			Console.WriteLine("DeleteType(" + id + "): " + types.DeleteType(id));
			PrintTypes("GetAllType", types.GetAllType());
		}

		static void PrintTypes(string call, SqlDataReader reader)
		{
			Console.WriteLine(call + ":");
			while (reader.Read())
				Console.WriteLine("\t" + reader["Id"] + " " + reader["Name"] + " Active=" + reader["Active"]);
			reader.Close();
		}

		static int FirstId(SqlDataReader reader, string name)
		{
			int id = 0;
			while (reader.Read())
				if (id == 0 && reader["Name"].ToString() == name)
					id = (int)reader["Id"];
			reader.Close();
			return id;
		}

		static void PrintMessages(string call, ArrayList list)
		{
			Console.WriteLine(call + ":");
			foreach (GuestBookInfo m in list)
				Console.WriteLine("\t" + m.Id + " [" + m.TypeId + "] " + m.NickName + ": " + m.Title + " / " + m.Content + " (" + m.IP + ", " + m.Datetime.ToString("yyyy-MM-dd HH:mm") + ")"
					+ (m.ReUser == string.Empty ? string.Empty : " 回复 " + m.ReUser + ": " + m.Reply + " (" + m.ReDate.ToString("yyyy-MM-dd") + ")"));
		}
	}
}
