namespace RallaNor.Web.UI.WebControls
{
    /// <summary>
    /// DateLanguage 日期语言
    /// </summary>
    public enum DateLanguage
    {
        /// <summary>
        /// 中文
        /// </summary>
        Chinese,

        /// <summary>
        /// 英文
        /// </summary>
        English
    }

    /// <summary>
    /// ShowFormatEnum 日期限制方式
    /// </summary>
    public enum ShowFormatEnum
    {
        /// <summary>
        /// 无限制
        /// </summary>
        NoLimit,

        /// <summary>
        /// 固定的上、下日期范围
        /// </summary>
        Range,

        /// <summary>
        /// 今天以后的日期
        /// </summary>
        AfterToday,

        /// <summary>
        /// 指定日期以后的相应天数
        /// </summary>
        AfterDays
    }
}
