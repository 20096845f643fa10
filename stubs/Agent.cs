// 替身（stand-in）：应用服务器的替代实现。数据保存在 XML 数据文件中，
// 路径取环境变量 FGS_DATA_FILE，未设置时为程序目录下的 ServerData.xml。不是应用服务器本身。
using System;
using System.Data;
using System.IO;
using System.Linq;

namespace Fgs.Agent
{
    /// <summary>
    /// 服务器数据文件：渠道、用户渠道、中行配置、操作日志
    /// </summary>
    public static class ServerData
    {
        private static string FileName => Environment.GetEnvironmentVariable("FGS_DATA_FILE") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerData.xml");

        internal static DataSet Load()
        {
            var ds = new DataSet("ServerData");
            AddTable(ds, "Customer", "Customer_ID", "Abbrev", "Customer_Na");
            AddTable(ds, "UserCustomer", "UserNo", "Customer_ID");
            AddTable(ds, "ChinaBankConfig", "Customer_ID", "MachineID", "TermNo", "PosPort", "PosIP", "PosKey");
            AddTable(ds, "OperateLog", "UserNo", "LogType", "ModuleFile", "ModuleName", "Operation", "LogTime");
            ds.ReadXml(FileName);
            return ds;
        }

        internal static void Write(DataSet ds)
        {
            ds.WriteXml(FileName);
        }

        private static void AddTable(DataSet ds, string name, params string[] columns)
        {
            var dt = ds.Tables.Add(name);
            foreach (var column in columns) dt.Columns.Add(column, typeof(string));
        }

        internal static bool Same(object a, object b)
        {
            return string.Equals(Convert.ToString(a).Trim(), Convert.ToString(b).Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 用户的渠道列表（Customer_ID, Abbrev, Customer_Na）
        /// </summary>
        public static DataTable GetCustomerList(string userNo)
        {
            var ds = Load();
            var owned = ds.Tables["UserCustomer"].Select().Where(r => Same(r["UserNo"], userNo)).Select(r => (string)r["Customer_ID"]).ToList();
            var dt = ds.Tables["Customer"].Clone();
            foreach (var dr in ds.Tables["Customer"].Select().Where(r => owned.Contains((string)r["Customer_ID"]))) dt.ImportRow(dr);
            return dt;
        }

        /// <summary>
        /// 记录操作日志
        /// </summary>
        public static void RecordOperateLog(string userNo, int logType, string moduleFile, string moduleName, string operation)
        {
            var ds = Load();
            ds.Tables["OperateLog"].Rows.Add(userNo, logType.ToString(), moduleFile, moduleName, operation, DateTime.Now.ToString("s"));
            Write(ds);
        }
    }

    /// <summary>
    /// 中国银行支付配置的服务
    /// </summary>
    public static class ChinaBankConfigManager
    {
        /// <summary>
        /// 查询用户渠道的配置，附渠道简称
        /// </summary>
        public static DataSet Find(DataSet dsParam)
        {
            var userNo = Convert.ToString(dsParam.Tables[0].Rows[0]["UserNo"]);
            var customers = ServerData.GetCustomerList(userNo);
            var stored = ServerData.Load().Tables["ChinaBankConfig"];
            var dt = new DataTable("ChinaBankConfig");
            foreach (var name in new[] { "Customer_ID", "Abbrev", "MachineID", "TermNo", "PosPort", "PosIP", "PosKey" }) dt.Columns.Add(name, typeof(string));
            foreach (DataRow dr in stored.Rows)
            {
                var customer = customers.Select().FirstOrDefault(c => Equals(c["Customer_ID"], dr["Customer_ID"]));
                if (customer != null) dt.Rows.Add(dr["Customer_ID"], customer["Abbrev"], dr["MachineID"], dr["TermNo"], dr["PosPort"], dr["PosIP"], dr["PosKey"]);
            }
            var ds = new DataSet();
            ds.Tables.Add(dt);
            return ds;
        }

        /// <summary>
        /// 按原渠道编号+机器号保存新增、修改、删除的行
        /// </summary>
        public static void Save(DataSet dsSave)
        {
            var ds = ServerData.Load();
            var stored = ds.Tables["ChinaBankConfig"];
            foreach (DataRow dr in dsSave.Tables["ChinaBankConfig"].Rows)
            {
                var target = dr.RowState == DataRowState.Added ? stored.Rows.Add() : stored.Select().FirstOrDefault(r =>
                    Equals(r["Customer_ID"], dr["Customer_ID", DataRowVersion.Original]) && Equals(r["MachineID"], dr["MachineID", DataRowVersion.Original]));
                if (target == null) continue;
                if (dr.RowState == DataRowState.Deleted) target.Delete();
                else if (dr.RowState != DataRowState.Unchanged)
                    foreach (DataColumn dc in stored.Columns) target[dc.ColumnName] = Convert.ToString(dr[dc.ColumnName]);
            }
            ServerData.Write(ds);
        }

        /// <summary>
        /// 检查导入数据：返回 ErrorData（错误行及原因）与 Customer（存在的渠道编号及简称）
        /// </summary>
        public static DataSet CheckImportData(DataSet dsImport)
        {
            var ds = ServerData.Load();
            var result = new DataSet();
            var dtError = dsImport.Tables[0].Clone();
            dtError.TableName = "ErrorData";
            dtError.Columns.Add("ErrorData", typeof(string));
            var dtCustomer = ds.Tables["Customer"].Clone();
            foreach (DataRow dr in dsImport.Tables[0].Rows)
            {
                var customer = ds.Tables["Customer"].Select().FirstOrDefault(c => ServerData.Same(c["Customer_ID"], dr["Customer_ID"]));
                string error = null;
                if (customer == null) error = "渠道编号不存在";
                else if (ds.Tables["ChinaBankConfig"].Select().Any(r => ServerData.Same(r["Customer_ID"], dr["Customer_ID"]) && ServerData.Same(r["MachineID"], dr["MachineID"])))
                    error = "渠道编号+机器号已存在";
                else if (!dtCustomer.Select().Any(c => Equals(c["Customer_ID"], customer["Customer_ID"]))) dtCustomer.ImportRow(customer);
                if (error == null) continue;
                dtError.ImportRow(dr);
                dtError.Rows[dtError.Rows.Count - 1]["ErrorData"] = error;
            }
            result.Tables.Add(dtError);
            result.Tables.Add(dtCustomer);
            return result;
        }
    }
}
