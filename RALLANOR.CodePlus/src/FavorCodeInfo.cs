/*
 * Holds one record as settable properties with no validation or other logic. Every string starts
 * null and both int fields start at zero until assigned.
 */
using System;

namespace RALLANOR.CodePlus
{
	public class FavorCodeInfo
	{
		string id;
		string lang;
		string os;
		string datetime;
		string title;
		string condition;
		string keyWords;
		/// <summary>
		/// Type and Estimate are plain integers with no range check, and Datetime is kept as a
		/// string, so any parsing or formatting is left to whoever fills or reads the object.
		/// </summary>
		int type;
		int estimate;
		string userName;
		string content;
		string info;
		string appraisal;

		public string Id
		{
			get{return id;}
			set{id = value;}
		}

		public string Lang
		{get{return lang;}set{lang = value;}}

		public string Datetime
		{get{return datetime;}set{datetime = value;}}

		public string Title
		{get{return title;}set{title = value;}}

		public string Condition
		{get{return condition;}set{condition = value;}}

		public string Appraisal
		{get{return appraisal;}set{appraisal = value;}}

		public string UserName
		{get{return userName;}set{userName = value;}}

		public int Type
		{get{return type;}set{type = value;}}
		public int Estimate
		{get{return estimate;}set{estimate = value;}}

		public string OS
		{get{return os;}set{os = value;}}

		public string Content
		{get{return content;}set{content = value;}}

		public string KeyWords
		{get{return keyWords;}set{keyWords = value;}}
		public string Info
		{get{return info;}set{info = value;}}
	}
}
