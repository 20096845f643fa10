using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Torvoza.Controls;
using Torvoza.Core;
using Torvoza.Eip;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// 像用户一样操作窗口：每个测试使用种子数据文件的新副本
    /// </summary>
    public abstract class FormDriver : IDisposable
    {
        protected readonly string DataFile = Path.GetTempFileName();
        protected ChinaBankConfigManagerForm Form;

        protected FormDriver()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerData.xml"), DataFile, true);
            Environment.SetEnvironmentVariable("FGS_DATA_FILE", DataFile);
        }

        protected void Open(string userNo)
        {
            GlobalObject.UserID = userNo;
            Form = new ChinaBankConfigManagerForm();
            Form.Show();
            Application.DoEvents();
        }

        protected DataGridView Grid => (DataGridView)Form.Controls.Find("dgConfig", true)[0];

        protected ToolStripItem Button(string name) => Form.Toolbar.Items[name];

        protected void Press(string name)
        {
            Button(name).PerformClick();
            Application.DoEvents();
        }

        protected string[] GridRows() => Enumerable.Range(0, Grid.Rows.Count).Where(i => !Grid.Rows[i].IsNewRow)
            .Select(i => string.Join("|", Grid.Rows[i].Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value)))).ToArray();

        protected DataTable Stored(string table)
        {
            var ds = new DataSet();
            ds.ReadXml(DataFile);
            return ds.Tables[table];
        }

        public void Dispose()
        {
            Form?.Dispose();
            File.Delete(DataFile);
        }
    }
}
