namespace Torvoza.Core
{
    /// <summary>
    /// 全局对象
    /// </summary>
    public static class GlobalObject
    {
        /// <summary>
        /// 当前登录用户编号
        /// </summary>
        public static string UserID { get; set; }
    }
}
