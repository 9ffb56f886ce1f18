/*
 * Holds one guest book record as a plain mutable object: each property reads and writes its own
 * private backing field with no validation or conversion, so any value, including a null string,
 * is stored as given.
 */
using System;

namespace RallaNor.CodePlus.Web.Model
{
    public class GuestBookInfo
    {
        #region Model
        /// <summary>
        /// Id and m_TypeId start at 0 until assigned.
        /// </summary>
        private int m_Id;
        private string m_NickName;
        private string m_Title;
        private string m_Content;
        private string m_IP;
        private int m_TypeId;
        /// <summary>
        /// Until set, this and m_ReDate hold DateTime.MinValue, not null, so callers see that value
        /// for a missing date.
        /// </summary>
        private DateTime m_Datetime;
        private string m_Reply;
        private DateTime m_ReDate;
        private string m_ReUser;
        /// <summary>
        /// The constructor sets no defaults, so all strings, including Reply and ReUser, stay null
        /// until assigned.
        /// </summary>
        public GuestBookInfo()
        { }
        #region Model
        public int Id
        {
            set { m_Id = value; }
            get { return m_Id; }
        }
        public string NickName
        {
            set { m_NickName = value; }
            get { return m_NickName; }
        }
        public string Title
        {
            set { m_Title = value; }
            get { return m_Title; }
        }
        public string Content
        {
            set { m_Content = value; }
            get { return m_Content; }
        }
        public string IP
        {
            set { m_IP = value; }
            get { return m_IP; }
        }
        public int TypeId
        {
            set { m_TypeId = value; }
            get { return m_TypeId; }
        }
        public DateTime Datetime
        {
            set { m_Datetime = value; }
            get { return m_Datetime; }
        }
        public string Reply
        {
            set { m_Reply = value; }
            get { return m_Reply; }
        }
        public DateTime ReDate
        {
            set { m_ReDate = value; }
            get { return m_ReDate; }
        }
        public string ReUser
        {
            set { m_ReUser = value; }
            get { return m_ReUser; }
        }
        #endregion Model
        #endregion Model
    }
}
