/*
 * Base class for the form tests. Each test gets its own copy of ServerData.xml, which the code
 * finds through the FGS_DATA_FILE variable, and a timer that answers every modal dialog from the
 * Answers queue, or with OK when the queue is empty, recording each dialog's text in Messages.
 * Parallel runs are disabled because that variable and Application.OpenForms are shared by the
 * whole process.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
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
        protected readonly List<string> Messages = new List<string>();
        protected readonly Queue<Action<Form>> Answers = new Queue<Action<Form>>();
        private readonly HashSet<Form> answered = new HashSet<Form>();
        /// <summary>
        /// A Windows Forms timer ticks on the UI thread, including inside a modal dialog's own
        /// message loop, so dialogs are answered while ShowDialog blocks the test.
        /// </summary>
        private readonly Timer timer = new Timer { Interval = 50 };

        protected FormDriver()
        {
            timer.Tick += (s, e) =>
            {
                // Picks the newest visible modal form not answered yet; answered.Add returns false
                // for forms already seen, so each dialog is handled only once.
                var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && answered.Add(f));
                if (dialog == null) return;
                if (Answers.Count > 0) Answers.Dequeue()(dialog);
                else Reply(DialogResult.OK)(dialog);
            };
            timer.Start();
            // Overwrite is needed because GetTempFileName has already created the empty file.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerData.xml"), DataFile, true);
            Environment.SetEnvironmentVariable("FGS_DATA_FILE", DataFile);
        }

        /// <summary>
        /// 记下消息框的文字并按 result 关闭
        /// </summary>
        protected Action<Form> Reply(DialogResult result) => f =>
        {
            // Uses the dialog's private msgbox_text field when its type has one, otherwise its
            // title; setting DialogResult closes the modal form.
            Messages.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f) ?? f.Text);
            f.DialogResult = result;
        };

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

        /// <summary>
        /// 在单元格中输入（离开单元格时提交）
        /// </summary>
        protected void Type(int row, string field, string text)
        {
            Grid.CurrentCell = Grid.Rows[row].Cells[field];
            Grid.BeginEdit(true);
            Grid.EditingControl.Text = text;
        }

        protected void Key(Keys key)
        {
            // Calls the grid's protected OnKeyDown through reflection, as if the key had been
            // pressed.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Grid, new object[] { new KeyEventArgs(key) });
            Application.DoEvents();
        }

        /// <summary>
        /// The new-row placeholder is skipped, and Convert.ToString turns null cells into empty
        /// strings.
        /// </summary>
        protected string[] GridRows() => Enumerable.Range(0, Grid.Rows.Count).Where(i => !Grid.Rows[i].IsNewRow)
            .Select(i => string.Join("|", Grid.Rows[i].Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value)))).ToArray();

        protected DataTable Stored(string table)
        {
            var ds = new DataSet();
            // A fresh DataSet is built on each call, so only what was written to disk is seen.
            ds.ReadXml(DataFile);
            return ds.Tables[table];
        }

        public void Dispose()
        {
            timer.Dispose();
            Form?.Dispose();
            File.Delete(DataFile);
        }
    }
}
