/*
 * Pick-list dialog that shows the FieldList columns of FilterTable through a DataView and filters
 * them as the user types, with a LIKE match on FilterFieldID. OK or a double-click returns the
 * current row in DataRowReturn. FilterTable, FieldList and FieldCaptionList must be set before the
 * form loads. OK with no current row is turned into Cancel.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Torvoza.Controls
{
    /// <summary>
    /// 选择窗口：按 FilterFieldID 过滤 FilterTable，确定（或双击）返回选中行
    /// </summary>
    public class SelectForm : Form
    {
        private readonly Label lblFilter = new Label { AutoSize = true, Location = new Point(8, 11) };
        private readonly TextBox txtFilter = new TextBox { Name = "txtFilter", Location = new Point(90, 8), Width = 200 };
        private readonly Button btnOK = new Button { Text = "确定", DialogResult = DialogResult.OK, Location = new Point(300, 6) };
        private readonly Button btnCancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new Point(380, 6) };
        private readonly DataGridView grid = new DataGridView { Name = "grid", Dock = DockStyle.Bottom, Height = 330, ReadOnly = true, AllowUserToAddRows = false, AutoGenerateColumns = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = false };

        public SelectForm()
        {
            Text = "选择";
            ClientSize = new Size(470, 370);
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            Controls.AddRange(new Control[] { lblFilter, txtFilter, btnOK, btnCancel, grid });
            // Typed text is escaped for DataView filter syntax: quotes are doubled, and [, % and *
            // are bracketed so they match literally. With FilterFieldID Customer_ID, typing 5%'a
            // gives [Customer_ID] LIKE '%5[%]''a%'.
            txtFilter.TextChanged += (s, e) => ((DataView)grid.DataSource).RowFilter = string.Format("[{0}] LIKE '%{1}%'", FilterFieldID, txtFilter.Text.Replace("'", "''").Replace("[", "[[]").Replace("%", "[%]").Replace("*", "[*]"));
            // RowIndex is -1 for a header double-click, which is ignored.
            grid.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0) btnOK.PerformClick(); };
            FormClosing += (s, e) =>
            {
                // This handler runs on every way of closing, and only OK with a bound current row
                // yields a row; setting DialogResult here changes what ShowDialog returns.
                DataRowReturn = DialogResult == DialogResult.OK ? (grid.CurrentRow?.DataBoundItem as DataRowView)?.Row : null;
                if (DataRowReturn == null) DialogResult = DialogResult.Cancel;
            };
        }

        public DataTable FilterTable { get; set; }
        public string FilterFieldID { get; set; }
        public string FilterTagID { get; set; }
        public string[] FieldCaptionList { get; set; }
        public string[] FieldList { get; set; }

        /// <summary>
        /// 选中的行
        /// </summary>
        public DataRow DataRowReturn { get; private set; }

        protected override void OnLoad(EventArgs e)
        {
            lblFilter.Text = FilterTagID;
            for (int i = 0; i < FieldList.Length; i++)
                grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = FieldList[i], HeaderText = FieldCaptionList[i] });
            // A new DataView keeps the typed filter off FilterTable's DefaultView, which other
            // code may share.
            grid.DataSource = new DataView(FilterTable);
            base.OnLoad(e);
        }
    }
}
