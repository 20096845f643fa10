/*
 * Modal dialog for a batch import that lists the expected fields from ImportFields, lets the user
 * pick an Excel file and one of its sheets, and exposes the trimmed choices as FileName and
 * SheetName. Browsing only writes the path into the text box. The box's TextChanged handler then
 * reloads the sheet list, so a typed or pasted path is handled the same way. ImportFields must be
 * set before the form loads. OK closes with DialogResult.OK only when the file exists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NPOI.SS.UserModel;
using Torvoza.Common;

namespace Torvoza.Eip.BillExchange
{
    /// <summary>
    /// 批量导入窗口：显示需要的导入字段，选择 Excel 文件与工作表
    /// </summary>
    public class BillBatchImportForm : Form
    {
        private readonly TextBox txtFileName = new TextBox { Name = "txtFileName", Location = new Point(80, 8), Width = 300 };
        private readonly Button btnBrowse = new Button { Text = "浏览…", Location = new Point(390, 6) };
        private readonly ComboBox cboSheet = new ComboBox { Name = "cboSheet", Location = new Point(80, 38), Width = 300 };
        private readonly Button btnOK = new Button { Text = "确定", Location = new Point(310, 330) };
        private readonly Button btnCancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new Point(390, 330) };
        private readonly DataGridView gridFields = new DataGridView { Location = new Point(8, 70), Size = new Size(457, 250), ReadOnly = true, AllowUserToAddRows = false };

        /// <param name="moduleID">模块</param>
        /// <param name="title">窗口标题</param>
        public BillBatchImportForm(string moduleID, string title)
        {
            Text = title;
            ClientSize = new Size(475, 362);
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            Controls.AddRange(new Control[] { new Label { Text = "导入文件", Location = new Point(8, 11), AutoSize = true }, txtFileName, btnBrowse,
                new Label { Text = "工作表", Location = new Point(8, 41), AutoSize = true }, cboSheet, gridFields, btnOK, btnCancel });
            btnBrowse.Click += BtnBrowse_Click;
            txtFileName.TextChanged += (s, e) => LoadSheetNames();
            btnOK.Click += BtnOK_Click;
        }

        public List<ImportField> ImportFields { get; set; }
        public string FileName => txtFileName.Text.Trim();
        public string SheetName => cboSheet.Text.Trim();

        protected override void OnLoad(EventArgs e)
        {
            // Rows are sorted by OrderIndex, and the anonymous property names 字段名, 说明 and 允许为空
            // become the column headers; the Select flag is not shown.
            gridFields.DataSource = ImportFields.OrderBy(f => f.OrderIndex).Select(f => new { 字段名 = f.FieldName, 说明 = f.Remark, 允许为空 = f.AllowEmpty }).ToList();
            base.OnLoad(e);
        }

        private void BtnBrowse_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Filter = "Excel 文件|*.xls;*.xlsx" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK) txtFileName.Text = dialog.FileName;
            }
        }

        /// <summary>
        /// 读取 Excel 文件的工作表名称
        /// </summary>
        private void LoadSheetNames()
        {
            cboSheet.Items.Clear();
            var extension = Path.GetExtension(FileName).ToLowerInvariant();
            if (!File.Exists(FileName) || (extension != ".xls" && extension != ".xlsx")) return;
            // FileShare.ReadWrite allows reading a workbook that another program still holds open
            // for writing.
            using (var stream = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // WorkbookFactory tells .xls from .xlsx by the stream's content, so both
                // extensions share one path.
                var workbook = WorkbookFactory.Create(stream);
                for (int i = 0; i < workbook.NumberOfSheets; i++) cboSheet.Items.Add(workbook.GetSheetName(i));
            }
            // Selecting the first sheet means SheetName is filled without the user touching the
            // list.
            if (cboSheet.Items.Count > 0) cboSheet.SelectedIndex = 0;
        }

        private void BtnOK_Click(object sender, EventArgs e)
        {
            if (!File.Exists(FileName))
            {
                BusinessCommon.ShowMessage("请选择导入文件！");
                return;
            }
            // Setting DialogResult on a modal form closes it; an invalid path keeps the dialog
            // open after the message.
            DialogResult = DialogResult.OK;
        }
    }
}
