/*
 * Read-only viewer that builds one text column for each comma-separated name in FieldListStrings,
 * headed by the entry at the same position in FieldCaptionListStrings, and binds the given table.
 * Both strings must be set before the form loads, and the captions need at least as many entries
 * as the fields.
 */
using System.Data;
using System.Windows.Forms;

namespace Torvoza.Controls
{
    /// <summary>
    /// 数据查看窗口：按 FieldListStrings 显示表的列，标题取 FieldCaptionListStrings
    /// </summary>
    public class GridViewerForm : Form
    {
        private readonly DataTable dataTable;

        public GridViewerForm(DataTable dataTable)
        {
            this.dataTable = dataTable;
            StartPosition = FormStartPosition.CenterParent;
        }

        public string FieldListStrings { get; set; }
        public string FieldCaptionListStrings { get; set; }

        /// <summary>
        /// 是否显示导出（本窗口未提供导出）
        /// </summary>
        public bool IsVisibleOfExport { get; set; }

        /// <summary>
        /// AutoGenerateColumns is off, so only the listed fields show.
        /// </summary>
        private readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AutoGenerateColumns = false };

        protected override void OnLoad(System.EventArgs e)
        {
            var fields = FieldListStrings.Split(',');
            var captions = FieldCaptionListStrings.Split(',');
            for (int i = 0; i < fields.Length; i++)
                grid.Columns.Add(new DataGridViewTextBoxColumn { Name = fields[i], DataPropertyName = fields[i], HeaderText = captions[i] });
            grid.DataSource = dataTable;
            Controls.Add(grid);
            base.OnLoad(e);
        }
    }
}
