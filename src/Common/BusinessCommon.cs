/*
 * Static helpers that forward to Fgs.Agent.ServerData for the user's customer list and for
 * operation logging, plus a message box with a fixed caption.
 */
using System.Data;
using System.Windows.Forms;
using Torvoza.Core;

namespace Torvoza.Common
{
    /// <summary>
    /// 业务公共方法
    /// </summary>
    public static class BusinessCommon
    {
        /// <summary>
        /// 用户的渠道列表（Customer_ID, Abbrev, Customer_Na）
        /// </summary>
        public static DataTable GetCustomerList(string userID)
        {
            return Fgs.Agent.ServerData.GetCustomerList(userID);
        }

        /// <summary>
        /// 写操作日志
        /// </summary>
        public static void RecordOperateLogData(int logType, string moduleFile, string moduleName, string operation)
        {
            // The user number comes from GlobalObject.UserID, set at startup, so callers pass only
            // the log details.
            Fgs.Agent.ServerData.RecordOperateLog(GlobalObject.UserID, logType, moduleFile, moduleName, operation);
        }

        /// <summary>
        /// 显示提示信息
        /// </summary>
        public static void ShowMessage(string message)
        {
            MessageBox.Show(message, "提示");
        }
    }
}
