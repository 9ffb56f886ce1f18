/*
 * Manages guest-book message types through stored procedures: it lists, creates, updates, deletes,
 * checks names and loads one type by id. Every method builds its parameter array afresh, without a
 * parameter cache. The two list methods hand back an open SqlDataReader instead of mapping rows,
 * while Init maps a single row into a GuestBookTypeInfo. Write methods treat any RunProc result
 * other than -1 as success.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using RallaNor.DataAccess;
using RallaNor.CodePlus.Web.Model;

namespace RallaNor.CodePlus.Web.DAL
{
	/// <summary>
	///<br/> Summary description for GuestBookType.<br/>
	/// </summary>
	public class GuestBookType 
	{
		/// <summary>
		/// 获得所有激活的留言类型集合
		/// </summary>
		/// <param name="reader">激活的留言类型集合</param>
		public void SelectActiveType(out SqlDataReader reader)
		{
            // The reader is returned without being read or closed, so the caller owns it and must
            // close it.
            Database.RunProc("GuestBookType_SelectActiveType",out reader);
		}

		/// <summary>
		/// 获得所有留言类型集合
		/// </summary>
		/// <param name="reader">所有留言类型集合</param>
		public void SelectAllType( out SqlDataReader reader)
		{
            // This works like SelectActiveType except for the procedure it runs, and the caller
            // must close the returned reader.
            Database.RunProc("GuestBookType_SelectInfo", out reader); 
		}
		/// <summary>
		/// 添加留言类型
		/// </summary>
		/// <param name="name">留言类型名称</param>
		/// <param name="active">是否激活</param>
		/// <returns>操作是否成功</returns>
		public Boolean Create(String name,Boolean active)
		{
            // Name is declared as VarChar 100 and Active as a Bit, the same widths Update and
            // IsExist use.
            SqlParameter[] _params = new SqlParameter[] 
            {
                Database.MakeInParam("@Name", SqlDbType.VarChar, 100, name),
                Database.MakeInParam("@Active", SqlDbType.Bit, 1, active)
            };
            // Only -1 returns false, and any other result, including 0, returns true.
            int ret = Database.RunProc("GuestBookType_Create", _params); 
            return ret != -1 ? true : false; 
		}

		/// <summary>
		/// 添加留言类型
		/// </summary>
		/// <param name="guestBookTypeInfo">
		/// 留言类型表Model
		/// </param>
        /// <returns>操作是否成功</returns>
        public Boolean Create(GuestBookTypeInfo guestBookTypeInfo)
		{
            // This builds the same two parameters as the overload above, but takes their values
            // from the model.
            SqlParameter[] _params = new SqlParameter[] 
            {
                Database.MakeInParam("@Name", SqlDbType.VarChar, 100, guestBookTypeInfo.Name),
                Database.MakeInParam("@Active", SqlDbType.Bit, 1, guestBookTypeInfo.Active)
            };
            int ret = Database.RunProc("GuestBookType_Create", _params); 
            return ret != -1 ? true : false; 
		}

        /// <summary>
        /// 更新留言类型表
        /// </summary>
        /// <param name="guestBookTypeInfo">留言类型表项DTO</param>
        public Boolean Update(GuestBookTypeInfo guestBookTypeInfo)
        {
            SqlParameter[] _params = new SqlParameter[] 
            {
                Database.MakeInParam("@Id", SqlDbType.Int, 4, guestBookTypeInfo.Id),
                Database.MakeInParam("@Name", SqlDbType.VarChar, 100, guestBookTypeInfo.Name),
                Database.MakeInParam("@Active", SqlDbType.Bit, 1, guestBookTypeInfo.Active)
            };
            // This uses the same success rule as Create, where only -1 gives false.
            int ret = Database.RunProc("GuestBookType_Update", _params);
            return ret != -1 ? true : false;
        }
        /// <summary>
        /// 某类别是否已存在
        /// </summary>
        /// <param name="name">名称</param>
        /// <returns>是否存在</returns>
        public Boolean IsExist(String name)
        {
            SqlParameter[] _params = new SqlParameter[] 
            {
                Database.MakeInParam("@Name", SqlDbType.VarChar, 100, name) 
            };
            // The procedure's returned value arrives as an object and is cast straight to int, so
            // a count above 0 means the name exists and 0 returns false.
            Database.RunProc("GuestBookType_CheckExistOfName", _params, out object ret);
            return (int)ret > 0 ? true : false;
        }
		/// <summary>
		/// 删除留言类型
		/// </summary>
		/// <param name="id">留言类型ID</param>
		/// <returns>操作是否成功</returns>
		public Boolean Delete(int id)
		{
            SqlParameter[] _params = new SqlParameter[] 
            {
                Database.MakeInParam("@Id", SqlDbType.Int, 4, id) 
            }; 
            int ret = Database.RunProc("GuestBookType_DeleteById", _params); 
            return ret!=-1? true : false; 
		}
        /// <summary>
        /// 初始化留言类型信息
        /// </summary>
        /// <param name="id">留言类型ID</param>
        /// <param name="guestBookTypeInfo">留言类型表项DTO</param>
        /// <returns>操作是否成功</returns>
		public Boolean Init(int id, out GuestBookTypeInfo guestBookTypeInfo)
		{
            SqlDataReader reader = null;

            SqlParameter[] _params = new SqlParameter[] 
            {
                Database.MakeInParam("@Id", SqlDbType.Int, 4, id) 
            };
            // As in GuestBook.Init, at most the first row is read and the reader is closed on both
            // branches.
            Database.RunProc("GuestBookType_SelectInfoById", _params, out reader);
            if (reader.Read())
            {
                guestBookTypeInfo = new GuestBookTypeInfo();
                guestBookTypeInfo.Id = int.Parse(reader["Id"].ToString());
                guestBookTypeInfo.Name = reader["Name"].ToString();
                // Active is read as text and parsed with bool.Parse, which accepts the "True" and
                // "False" strings that a bit value converts to.
                guestBookTypeInfo.Active = bool.Parse(reader["Active"].ToString());
                reader.Close();//记得关闭阅读器
                return true;
            }
            else
            {
                reader.Close();//记得关闭阅读器
                // A missing id gives null with false, so callers must check the return value
                // first.
                guestBookTypeInfo = null;
                return false;
            }
		}
	}
}
