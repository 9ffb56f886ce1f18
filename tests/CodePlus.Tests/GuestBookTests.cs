/*
 * Runs the guest book's business layer (GuestBookType, GuestBook) and its DAL classes against the
 * GuestBook database. Type names get a random suffix, so repeated runs on the same database do not
 * trip the duplicate-name rule; nothing is removed afterwards. Read and NewType let a test find a
 * type's id by name, because CreateType reports only success or failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using RallaNor.CodePlus.Web.BLL;
using RallaNor.CodePlus.Web.Model;
using Xunit;

namespace CodePlus.Tests
{
    /// <summary>The guest book through its business layer, on GuestBook.sql in the SQL stand-in.</summary>
    [Collection("GuestBook")]
    public class GuestBookTests
    {
        private readonly GuestBookType types = new GuestBookType();

        /// <summary>
        /// Keys the rows by Name, so a later row with the same name replaces an earlier one.
        /// </summary>
        private static Dictionary<string, GuestBookTypeInfo> Read(SqlDataReader reader)
        {
            Dictionary<string, GuestBookTypeInfo> list = new Dictionary<string, GuestBookTypeInfo>();
            while (reader.Read())
                list[reader["Name"].ToString()] = new GuestBookTypeInfo { Id = (int)reader["Id"], Name = reader["Name"].ToString(), Active = (bool)reader["Active"] };
            reader.Close();
            return list;
        }

        private int NewType(string name, bool active)
        {
            Assert.True(types.CreateType(name, active));
            // Throws KeyNotFoundException if the new type is missing from GetAllType.
            return Read(types.GetAllType())[name].Id;
        }

        [Fact]
        public void Types_CreateListToggleRename()
        {
            string name = "类型" + Guid.NewGuid().ToString("N").Substring(0, 8);
            int id = NewType(name, false);
            // Empty names and duplicates are refused, and the duplicate check ignores case, as the
            // case-changed name shows.
            Assert.False(types.CreateType(string.Empty, true));
            Assert.False(types.CreateType(name, true));
            Assert.False(types.CreateType(name.ToUpper() == name ? name.ToLower() : name.ToUpper(), true));
            Assert.False(Read(types.GetActiveType()).ContainsKey(name));
            // ChangeActivity flips the flag: inactive to active here, and back to inactive on the
            // second call.
            Assert.True(types.ChangeActivity(id));
            Assert.True(Read(types.GetActiveType()).ContainsKey(name));
            Assert.True(types.ChangeActivity(id));
            Assert.False(types.GetGuestBookTypeInfo(id).Active);
            Assert.True(types.ModifyTypeName(id, name + "改"));
            GuestBookTypeInfo info = types.GetGuestBookTypeInfo(id);
            Assert.Equal(new object[] { id, name + "改", false }, new object[] { info.Id, info.Name, info.Active });
        }

        [Fact]
        public void DeleteType_RemovesTheTypeAndLeavesTheMessageWithTheSameId()
        {
            // The type is created active so messages can be posted under it.
            int id = NewType("删除" + Guid.NewGuid().ToString("N").Substring(0, 8), true);
            GuestBook book = new GuestBook(id);
            RallaNor.CodePlus.Web.DAL.GuestBook dal = new RallaNor.CodePlus.Web.DAL.GuestBook();
            GuestBookInfo message;
            // Posts filler messages until one exists whose Id equals the type's id. After
            // DeleteType, Init on that number must still find the message, so deleting a type does
            // not delete it.
            while (!dal.Init(id, out message))
                Assert.True(book.CreateGuestBookInfo("填充", "标题", "内容", "127.0.0.1"));
            Assert.True(types.DeleteType(id));
            Assert.Null(types.GetGuestBookTypeInfo(id));
            Assert.True(dal.Init(id, out message));
        }

        [Fact]
        public void Messages_PostListReplyDelete()
        {
            int typeId = NewType("留言" + Guid.NewGuid().ToString("N").Substring(0, 8), true);
            GuestBook book = new GuestBook(typeId);
            // An empty title or empty content is refused.
            Assert.False(book.CreateGuestBookInfo("小明", string.Empty, "内容", "127.0.0.1"));
            Assert.False(book.CreateGuestBookInfo("小明", "标题", string.Empty, "127.0.0.1"));
            Assert.True(book.CreateGuestBookInfo("小明", "你好", "第一条", "10.0.0.1"));
            // A 5000-character body checks that content is stored without truncation.
            Assert.True(book.CreateGuestBookInfo("小红", "再见", new string('长', 5000), "10.0.0.2"));
            ArrayList typed = book.GetTypedGuestBook();
            Assert.Equal(2, typed.Count);
            // GetTypedGuestBook lists newest first, so index 0 is the later post.
            GuestBookInfo second = (GuestBookInfo)typed[0], first = (GuestBookInfo)typed[1];
            Assert.Equal(new object[] { "小明", "你好", "第一条", "10.0.0.1", typeId }, new object[] { first.NickName, first.Title, first.Content, first.IP, first.TypeId });
            Assert.Equal(new object[] { "小红", "再见", 5000, "10.0.0.2" }, new object[] { second.NickName, second.Title, second.Content.Length, second.IP });
            Assert.Equal(DateTime.Today, first.Datetime.Date);
            // GetMostNewList must also start with the latest post.
            Assert.Equal(second.Id, ((GuestBookInfo)book.GetMostNewList()[0]).Id);

            Assert.True(book.Reply(first.Id, "欢迎", "站长"));
            GuestBookInfo replied;
            Assert.True(new RallaNor.CodePlus.Web.DAL.GuestBook().Init(first.Id, out replied));
            // Reply sets Reply, ReUser and today's ReDate and leaves Content unchanged.
            Assert.Equal(new object[] { "欢迎", "站长", DateTime.Today, "第一条" }, new object[] { replied.Reply, replied.ReUser, replied.ReDate, replied.Content });

            Assert.True(book.DeleteGuestBookInfo(second.Id));
            Assert.Single(book.GetTypedGuestBook());
        }

        [Fact]
        public void Init_OfAMissingId_GivesFalseAndNull()
        {
            GuestBookInfo message;
            // An absent id makes Init return false and set its out value to null.
            Assert.False(new RallaNor.CodePlus.Web.DAL.GuestBook().Init(999999, out message));
            Assert.Null(message);
            GuestBookTypeInfo type;
            Assert.False(new RallaNor.CodePlus.Web.DAL.GuestBookType().Init(999999, out type));
            Assert.Null(type);
        }
    }
}
