/*
 * Stores the first command-line argument as the current user, or an empty string when there is
 * none, then runs the China bank configuration window.
 */
using System;
using System.Windows.Forms;
using Torvoza.Core;

namespace Torvoza.Eip
{
    static class Program
    {
        /// <summary>
        /// 启动：参数为用户编号
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            GlobalObject.UserID = args.Length > 0 ? args[0] : "";
            Application.EnableVisualStyles();
            Application.Run(new ChinaBankConfigManagerForm());
        }
    }
}
