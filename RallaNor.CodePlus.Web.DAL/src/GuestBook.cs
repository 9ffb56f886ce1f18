/*
 * Reads and writes guest-book messages through stored procedures, turning message fields into SQL
 * parameters and returned rows into GuestBookInfo objects. Create, Update and Init look up a
 * parameter array in ParamsCache, keyed by connection string and procedure name. The first call
 * builds and stores the array, and later calls only refill its values, so the value order given to
 * AssignParameterValues must match the order the array was built in. Delete and the two list
 * methods build fresh parameters on every call. The write methods report success for any RunProc
 * result other than -1, and the read methods map the same ten columns by name.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using RallaNor.DataAccess;
using RallaNor.CodePlus.Web.Model;

namespace RallaNor.CodePlus.Web.DAL
{
	/// <summary>
	///<br/> Summary description for GuestBook.<br/>
	/// </summary>
	public class GuestBook  
	{
        /// <summary>
        /// 添加留言信息
        /// </summary>
        /// <param name="nickName">昵称</param>
        /// <param name="title">标题</param>
        /// <param name="content">内容</param>
        /// <param name="iP">IP</param>
        /// <param name="typeId">留言类型ID</param>
        /// <returns>操作是否成功</returns>
        public Boolean Create(String nickName, String title, String content, String iP, int typeId)
        {
            // Both Create overloads share the cached array for GuestBook_Create, so they must keep
            // the same five parameters in the same order.
            if (!ParamsCache.GetCachedParameterSet(Database.ConnectionString, "GuestBook_Create", out SqlParameter[] _params))
            {
                // The sizes give the declared widths: 50 for the nickname, 200 for the title and
                // 20 for the IP, with 0 passed for the Text content.
                _params = new SqlParameter[]
                    {
                        Database.MakeInParam ("@NickName", SqlDbType.VarChar, 50, nickName),
                        Database.MakeInParam ("@Title", SqlDbType.VarChar, 200, title),
                        Database.MakeInParam ("@Content", SqlDbType.Text, 0, content),
                        Database.MakeInParam ("@IP", SqlDbType.VarChar, 20, iP),
                        Database.MakeInParam ("@TypeId", SqlDbType.Int, 4, typeId)
                    };
                // The array is stored under the same key used by the lookup above, so the next
                // call takes the else branch and only reassigns values.
                ParamsCache.CacheParameterSet(Database.ConnectionString, "GuestBook_Create", _params);
            }
            else Database.AssignParameterValues(_params, nickName, title, content, iP, typeId);
            // On a warm cache the else branch has just written the values by position, nickName
            // into @NickName through typeId into @TypeId, so a call with typeId 3 puts 3 into the
            // fifth parameter.
            int ret = Database.RunProc("GuestBook_Create", _params);
            // Only -1 counts as failure, so any other return value, including 0, gives true.
            return ret != -1 ? true : false;
        }
        /// <summary>
        /// 添加留言信息
        /// </summary>
        /// <param name="guestBookInfo">留言信息表DTO</param>
        /// <returns>操作是否成功</returns>
        public Boolean Create(GuestBookInfo guestBookInfo)
        {
            // This overload uses the same cache key as the five-argument overload, so whichever
            // runs first builds the array both reuse, and the field order here must stay
            // identical.
            if (!ParamsCache.GetCachedParameterSet(Database.ConnectionString, "GuestBook_Create", out SqlParameter[] _params))
            {
                _params = new SqlParameter[]
                    {
                        Database.MakeInParam ("@NickName", SqlDbType.VarChar, 50,guestBookInfo.NickName),
                        Database.MakeInParam ("@Title", SqlDbType.VarChar, 200,guestBookInfo.Title),
                        Database.MakeInParam ("@Content", SqlDbType.Text, 0, guestBookInfo.Content),
                        Database.MakeInParam ("@IP", SqlDbType.VarChar, 20, guestBookInfo.IP),
                        Database.MakeInParam ("@TypeId", SqlDbType.Int, 4, guestBookInfo.TypeId)
                    };
                ParamsCache.CacheParameterSet(Database.ConnectionString, "GuestBook_Create", _params);
            }
            else Database.AssignParameterValues(_params, guestBookInfo.NickName, guestBookInfo.Title, guestBookInfo.Content, guestBookInfo.IP, guestBookInfo.TypeId);
            int ret = Database.RunProc("GuestBook_Create", _params);
            return ret != -1 ? true : false;
        }
        /// <summary>
        /// 更新留言信息
        /// </summary>
        /// <param name="guestBookInfo">留言信息表项DTO</param>
        /// <returns>操作是否成功</returns>
		public Boolean Update(GuestBookInfo guestBookInfo)
		{
            // Every field of guestBookInfo is passed to the procedure, so fields left unset are
            // sent with their default values.
            if (!ParamsCache.GetCachedParameterSet(Database.ConnectionString, "GuestBook_Update", out SqlParameter[] _params))
            {
                _params = new SqlParameter[]
                    {
                        Database.MakeInParam ("@Id", SqlDbType.Int, 4, guestBookInfo.Id),
                        Database.MakeInParam ("@NickName", SqlDbType.VarChar, 50, guestBookInfo.NickName),
                        Database.MakeInParam ("@Title", SqlDbType.VarChar, 200, guestBookInfo.Title),
                        Database.MakeInParam ("@Content", SqlDbType.Text, 0, guestBookInfo.Content),
                        Database.MakeInParam ("@IP", SqlDbType.VarChar, 20, guestBookInfo.IP),
                        Database.MakeInParam ("@TypeId", SqlDbType.Int, 4, guestBookInfo.TypeId),
                        Database.MakeInParam ("@Datetime", SqlDbType.DateTime, 8, guestBookInfo.Datetime),
                        Database.MakeInParam ("@Reply", SqlDbType.Text, 0, guestBookInfo.Reply),
                        Database.MakeInParam ("@ReDate", SqlDbType.DateTime, 8, guestBookInfo.ReDate),
                        Database.MakeInParam ("@ReUser", SqlDbType.VarChar, 50, guestBookInfo.ReUser)
                    };
                ParamsCache.CacheParameterSet(Database.ConnectionString, "GuestBook_Update", _params);
            }
            else Database.AssignParameterValues(_params,
                                   guestBookInfo.Id,
                                   guestBookInfo.NickName,
                                   guestBookInfo.Title,
                                   guestBookInfo.Content,
                                   guestBookInfo.IP,
                                   guestBookInfo.TypeId,
                                   guestBookInfo.Datetime,
                                   guestBookInfo.Reply,
                                   guestBookInfo.ReDate,
                                   guestBookInfo.ReUser);
            // The ten values in the else branch follow the order of the array built on a cache
            // miss, from Id first to ReUser last.
            int ret = Database.RunProc("GuestBook_Update", _params);
			return ret != -1 ? true : false;
		}


        /// <summary>
        /// 初始化留言信息
        /// </summary>
        /// <param name="id">留言ID</param>
        /// <param name="guestBookInfo">留言信息表项DTO</param>
        /// <returns>操作是否成功</returns>
        public Boolean Init(int id, out GuestBookInfo guestBookInfo)
        {
            SqlDataReader reader = null;
            // The cached array for GuestBook_SelectInfoById holds only the id parameter.
            if (!ParamsCache.GetCachedParameterSet(Database.ConnectionString, "GuestBook_SelectInfoById", out SqlParameter[] _params))
            {
                _params = new SqlParameter[]
                    {
                        Database.MakeInParam ("@Id", SqlDbType.Int, 4, id)
                    };
                ParamsCache.CacheParameterSet(Database.ConnectionString, "GuestBook_SelectInfoById", _params);
            }
            else Database.AssignParameterValues(_params, id);
            // The reader comes back open, and this method reads at most its first row and closes
            // it on both branches.
            Database.RunProc("GuestBook_SelectInfoById", _params, out reader);
            // When no row matches the id, the out value is set to null, so callers must check the
            // return value before using it.
            if (reader.Read())
            {
                guestBookInfo = new GuestBookInfo();
                // Id, TypeId and Datetime are read as text and parsed, and ReDate is the only
                // column tested for DBNull.
                guestBookInfo.Id = int.Parse(reader["Id"].ToString());
                guestBookInfo.NickName = reader["NickName"].ToString();
                guestBookInfo.Title = reader["Title"].ToString();
                guestBookInfo.Content = reader["Content"].ToString();
                guestBookInfo.IP = reader["IP"].ToString();
                guestBookInfo.TypeId = int.Parse(reader["TypeId"].ToString());
                guestBookInfo.Datetime = DateTime.Parse(reader["Datetime"].ToString());
                guestBookInfo.Reply = reader["Reply"].ToString();
                // A NULL reply date leaves ReDate at whatever value a new GuestBookInfo starts
                // with, instead of parsing it.
                guestBookInfo.ReDate = reader["ReDate"] == DBNull.Value ? guestBookInfo.ReDate : DateTime.Parse(reader["ReDate"].ToString());
                guestBookInfo.ReUser = reader["ReUser"].ToString();
                reader.Close();//记得关闭阅读器
                return true;
            }
            else
            {
                reader.Close();//记得关闭阅读器
                guestBookInfo = null;
                return false;
            }
        }
        /// <summary>
        /// 删除留言信息
        /// </summary>
        /// <param name="id">留言ID</param>
        /// <returns>操作是否成功</returns>
        public Boolean Delete(int id)
        {
            // Unlike Create and Update, Delete builds a fresh parameter array on each call and
            // does not use ParamsCache.
            SqlParameter[] _params = new SqlParameter[] 
            {
                Database.MakeInParam("@Id", SqlDbType.Int, 4, id) 
            };
            int ret = Database.RunProc("GuestBook_DeleteById", _params);
            // Only -1 is reported as failure, as in Create.
            return ret != -1 ? true : false;
        }
        /// <summary>
        /// 获得指定类型留言信息集合
        /// </summary>
        /// <param name="typeId">留言类型ID</param>
        /// <param name="list">留言信息表项DTO集合</param>
        public void Select(int typeId,out ArrayList list)
        {
            SqlDataReader reader = null;
            // The list is created before the query, so a type with no messages returns an empty
            // list, never null.
            list = new ArrayList(); //创建ArrayList
            SqlParameter[] _params = new SqlParameter[] 
            {
                Database.MakeInParam("@TypeId", SqlDbType.Int, 4, typeId) 
            };
            Database.RunProc("GuestBook_SelectInfoByTypeId", _params, out reader);//运行存储过程获取所需行记录，返回的是结果集
            GuestBookInfo guestBookInfo; //创建对象，以存储留言信息
            // Each row becomes one GuestBookInfo, added to the list in the order the procedure
            // returns the rows.
            while (reader.Read())
            {
                guestBookInfo = new GuestBookInfo();//实例化对象
                guestBookInfo.Id = int.Parse(reader["Id"].ToString());
                guestBookInfo.NickName = reader["NickName"].ToString();
                guestBookInfo.Title = reader["Title"].ToString();
                guestBookInfo.Content = reader["Content"].ToString();
                guestBookInfo.IP = reader["IP"].ToString();
                guestBookInfo.TypeId = int.Parse(reader["TypeId"].ToString());
                guestBookInfo.Datetime = DateTime.Parse(reader["Datetime"].ToString());
                guestBookInfo.Reply = reader["Reply"].ToString();
                // As in Init, a NULL ReDate keeps the default value of the new object.
                guestBookInfo.ReDate = reader["ReDate"] == DBNull.Value ? guestBookInfo.ReDate : DateTime.Parse(reader["ReDate"].ToString());
                guestBookInfo.ReUser = reader["ReUser"].ToString();
                list.Add(guestBookInfo);//给ArrayList添加元素
            }
            // The reader is closed only after the loop has consumed every row.
            reader.Close();//记得关闭阅读器
        }
        /// <summary>
        /// 留言信息
        /// </summary>
        /// <param name="list">获取新近留言信息集合</param>
        public void SelectMostNew(out ArrayList list)
        {
            SqlDataReader reader = null;
            list = new ArrayList(); //创建ArrayList
            // GuestBook_SelectNewest takes no parameters, so the procedure alone decides which
            // rows count as newest and in what order they come.
            Database.RunProc("GuestBook_SelectNewest", out reader);//运行存储过程获取所需行记录，返回的是结果集
            while (reader.Read())
            {
                GuestBookInfo guestBookInfo = new GuestBookInfo();//实例化对象
                guestBookInfo.Id = int.Parse(reader["Id"].ToString());
                guestBookInfo.NickName = reader["NickName"].ToString();
                guestBookInfo.Title = reader["Title"].ToString();
                guestBookInfo.Content = reader["Content"].ToString();
                guestBookInfo.IP = reader["IP"].ToString();
                guestBookInfo.TypeId = int.Parse(reader["TypeId"].ToString());
                guestBookInfo.Datetime = DateTime.Parse(reader["Datetime"].ToString());
                guestBookInfo.Reply = reader["Reply"].ToString();
                guestBookInfo.ReDate = reader["ReDate"] == DBNull.Value ? guestBookInfo.ReDate : DateTime.Parse(reader["ReDate"].ToString());
                guestBookInfo.ReUser = reader["ReUser"].ToString();
                list.Add(guestBookInfo);//给ArrayList添加元素
            }
            reader.Close();//记得关闭阅读器
        }
	}
}
