/*
 * Business calls for guest book types. Each call makes a new data-layer object and delegates to
 * it. The readers hand the data layer's SqlDataReader straight to the caller, who must read and
 * dispose it. Edits load a model by id with Init, change one field and write the whole model back
 * with Update; if Init finds no row, they return false without writing.
 */
using RallaNor.CodePlus.Web.Model;
using RallaNor.CodePlus.Web.DAL;

using System.Data.SqlClient;

 
namespace RallaNor.CodePlus.Web.BLL
{
	public class GuestBookType 
	{
		public SqlDataReader GetActiveType()
		{
			RallaNor.CodePlus.Web.DAL.GuestBookType dal =new RallaNor.CodePlus.Web.DAL.GuestBookType();
			SqlDataReader reader=null;
			dal.SelectActiveType(out reader);
			return reader;
		}

		public SqlDataReader GetAllType()
		{
			RallaNor.CodePlus.Web.DAL.GuestBookType dal =new RallaNor.CodePlus.Web.DAL.GuestBookType();
			SqlDataReader reader=null;
			dal.SelectAllType(out reader);
			return reader;
		}

		public bool CreateType(string typeName,bool active)
		{
			RallaNor.CodePlus.Web.DAL.GuestBookType dal =new RallaNor.CodePlus.Web.DAL.GuestBookType();
			// An empty name, or one IsExist already reports, is refused before Create. The check
			// and the insert are two separate calls.
			if(typeName==string.Empty || dal.IsExist(typeName))
			{
				return false;
			}
			return dal.Create(typeName,active);
		}

		public bool ChangeActivity(int id)
		{
			RallaNor.CodePlus.Web.Model.GuestBookTypeInfo model;
			RallaNor.CodePlus.Web.DAL.GuestBookType dal=new RallaNor.CodePlus.Web.DAL.GuestBookType();
			// An id with no row changes nothing.
			if(!dal.Init(id,out model))
				return false;
			// Flips the flag: true becomes false, and a second call restores it.
			model.Active=!model.Active;
			return dal.Update(model);
		}

		public bool ModifyTypeName(int id,string typeName)
		{
			RallaNor.CodePlus.Web.Model.GuestBookTypeInfo model;
			RallaNor.CodePlus.Web.DAL.GuestBookType dal=new RallaNor.CodePlus.Web.DAL.GuestBookType();
			if(!dal.Init(id,out model))
				return false;
			// The name is written as given. The empty and IsExist checks from CreateType do not
			// run on rename.
			model.Name=typeName;
			return dal.Update(model);
		}

		public bool DeleteType(int id)
		{
			RallaNor.CodePlus.Web.DAL.GuestBookType dal=new RallaNor.CodePlus.Web.DAL.GuestBookType();
			return dal.Delete(id);
		}

		public GuestBookTypeInfo GetGuestBookTypeInfo(int id)
		{
			RallaNor.CodePlus.Web.Model.GuestBookTypeInfo model;
			RallaNor.CodePlus.Web.DAL.GuestBookType dal=new RallaNor.CodePlus.Web.DAL.GuestBookType();
			// Init's bool result is not checked, so the caller gets whatever model Init put in the
			// out parameter.
			dal.Init(id,out model);
			return model;
		}



	}
}
