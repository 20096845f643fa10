using System;

namespace Torvoza.Core
{
    /// <summary>
    /// 类型转换
    /// </summary>
    public static class ConvertService
    {
        /// <summary>
        /// 转换为字符串，null 与 DBNull 为空字符串
        /// </summary>
        public static string ConvertToString(this object value)
        {
            return value == null || value == DBNull.Value ? "" : value.ToString();
        }
    }
}
