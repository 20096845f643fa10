/*
 * Extends the grid view with row deletion by the Delete key, optional confirmation, a light-yellow
 * background on editable columns and blanking of zero values. EndInit must run after GridControl
 * is assigned, because it hooks that control's KeyDown and CellFormatting events next to the base
 * view's own handlers.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;

namespace Torvoza.Controls
{
    /// <summary>
    /// 表格控件
    /// </summary>
    public class DevGridControl : GridControl
    {
    }

    /// <summary>
    /// 表格视图：新增行、删除行（可确认）、编辑列底色、零值显示
    /// </summary>
    public class DevGridView : GridView
    {
        /// <summary>
        /// 是否显示新增行（最后一行按 ↓ 键新增）
        /// </summary>
        public bool AllowAddRow
        {
            // AllowAddRow only mirrors NewItemRowPosition: Bottom reads as true and any other
            // value reads as false.
            get { return OptionsView.NewItemRowPosition == NewItemRowPosition.Bottom; }
            set { OptionsView.NewItemRowPosition = value ? NewItemRowPosition.Bottom : NewItemRowPosition.None; }
        }

        /// <summary>
        /// 编辑时是否允许按 Delete 键删除行
        /// </summary>
        public bool AllowDeleteRow { get; set; }

        /// <summary>
        /// 删除前是否确认
        /// </summary>
        public bool ShowDeleteMessage { get; set; }

        /// <summary>
        /// 编辑时可编辑列是否显示编辑底色
        /// </summary>
        public bool AllowSetEditColumnColor { get; set; }

        /// <summary>
        /// 是否显示零值
        /// </summary>
        public bool DisplayZeros { get; set; } = true;

        public override void EndInit()
        {
            base.EndInit();
            GridControl.KeyDown += GridControl_KeyDown;
            GridControl.CellFormatting += GridControl_CellFormatting;
        }

        private void GridControl_KeyDown(object sender, KeyEventArgs e)
        {
            var row = GridControl.CurrentRow;
            if (e.KeyCode != Keys.Delete || !AllowDeleteRow || !OptionsBehavior.Editable || row == null) return;
            if (ShowDeleteMessage && MessageBox.Show("确定要删除当前行吗？", "提示", MessageBoxButtons.YesNo) != DialogResult.Yes) return;
            ((System.Data.DataRowView)row.DataBoundItem).Delete();
            e.Handled = true;
        }

        private void GridControl_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (AllowSetEditColumnColor && OptionsBehavior.Editable && Columns[e.ColumnIndex].OptionsColumn.AllowEdit)
                e.CellStyle.BackColor = Color.LightYellow;
            // With DisplayZeros false, an int 0 or a decimal 0.00 shows as an empty cell while 0.5
            // still shows; only boxed int, decimal and double values are tested.
            if (!DisplayZeros && (e.Value is int || e.Value is decimal || e.Value is double) && System.Convert.ToDecimal(e.Value) == 0)
            {
                e.Value = "";
                e.FormattingApplied = true;
            }
        }
    }
}
