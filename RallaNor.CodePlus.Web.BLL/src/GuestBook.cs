/*
 * Wraps the data-layer guest book for one guest book type, fixed when the object is built. Each
 * method creates its own data-layer object, makes one read or write call, and passes the list or
 * bool it gets straight back to the caller.
 */
using System;
using System.Data;
using RallaNor.CodePlus.Web.Model;
using RallaNor.CodePlus.Web.DAL;
using System.Collections;

namespace RallaNor.CodePlus.Web.BLL
{
	
	public class GuestBook 
	{
		/// <summary>
		/// Reads in GetTypedGuestBook filter by this id, and CreateGuestBookInfo stamps it on new
		/// entries. GetMostNewList, DeleteGuestBookInfo and Reply do not use it.
		/// </summary>
		private int typeId = 0;
        public GuestBook(int typeId)
		{
			this.typeId = typeId;
		}
		//获取最新的给主人的留言清单
		public ArrayList GetMostNewList()
		{
			ArrayList list = null;
			RallaNor.CodePlus.Web.DAL.GuestBook dal=new RallaNor.CodePlus.Web.DAL.GuestBook();
			dal.SelectMostNew(out list);
			return list;
		}

		public ArrayList GetTypedGuestBook()
		{
			ArrayList list = null;
			RallaNor.CodePlus.Web.DAL.GuestBook dal=new RallaNor.CodePlus.Web.DAL.GuestBook();
			dal.Select(typeId,out list);
			return list;
		}
				

		//成功创建返回true
		public bool CreateGuestBookInfo(string nickName,string title,string content,string ip)
		{
			// Only an exact string.Empty title or content is refused here, before any database
			// call. The nick name and ip are passed on unchecked.
			if(title==string.Empty || content==string.Empty)
			{
				return false;
			}
			RallaNor.CodePlus.Web.DAL.GuestBook dal=new RallaNor.CodePlus.Web.DAL.GuestBook();
            return dal.Create(nickName,title,content,ip,typeId);
		}

		//成功删除返回true
		public bool DeleteGuestBookInfo(int id)
		{
			RallaNor.CodePlus.Web.DAL.GuestBook dal=new RallaNor.CodePlus.Web.DAL.GuestBook();
			return dal.Delete(id);
		}

		public bool Reply(int id,string replyContent,string reUser)
		{
			RallaNor.CodePlus.Web.Model.GuestBookInfo model;
			RallaNor.CodePlus.Web.DAL.GuestBook dal=new RallaNor.CodePlus.Web.DAL.GuestBook();
			// Loads the whole entry by id, then writes it back with only the three reply fields
			// changed.
			dal.Init(id,out model);
			model.Reply=replyContent;
			model.ReUser=reUser;
			// DateTime.Today has its time at midnight, so every reply made on one day gets the
			// same ReDate.
			model.ReDate=DateTime.Today;
			return dal.Update(model);
		}

	}

}
