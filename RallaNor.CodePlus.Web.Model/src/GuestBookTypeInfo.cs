/*
 * Carries one guest book type as an id, a name and an active flag, with plain get and set and no
 * checks.
 */
using System;

namespace RallaNor.CodePlus.Web.Model
{
    /// <summary>
    /// Plain data holder for one guest book type.
    /// </summary>
    public class GuestBookTypeInfo
    {
        #region Model
        private int m_Id;
        private string m_Name;
        private bool m_Active;
        /// <summary>
        /// A new instance holds 0, null and false until its properties are set.
        /// </summary>
        public GuestBookTypeInfo()
        { }
        public int Id
        {
            set { m_Id = value; }
            get { return m_Id; }
        }
        public string Name
        {
            set { m_Name = value; }
            get { return m_Name; }
        }
        public bool Active
        {
            set { m_Active = value; }
            get { return m_Active; }
        }
        #endregion Model
    }
}
