// 替身（stand-in）：DevExpress 表格、编辑器与工具栏事件的替代实现，基于 WinForms DataGridView，
// 只提供本模块调用的成员。不是 DevExpress 本身。
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraBars
{
    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(object item) { Item = item; }
        public object Item { get; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    /// <summary>
    /// 右键菜单（替身，不含菜单项）
    /// </summary>
    public class PopupMenu : Component, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// Plain Form in this stub; DevExpress XtraForm draws itself with the application skin.
    /// </summary>
    public class XtraForm : Form { }
}

namespace DevExpress.XtraEditors.Controls
{
    /// <summary>
    /// Only two modes exist here; DevExpress also has ThrowException and Ignore.
    /// </summary>
    public enum ExceptionMode { DisplayError, NoAction }

    public class BaseContainerValidateEditorEventArgs : EventArgs
    {
        public object Value { get; set; }
        public bool Valid { get; set; } = true;
        public string ErrorText { get; set; }
    }

    public delegate void BaseContainerValidateEditorEventHandler(object sender, BaseContainerValidateEditorEventArgs e);

    /// <summary>
    /// Carries no Button, unlike DevExpress, whose arguments tell which editor button was pressed.
    /// </summary>
    public class ButtonPressedEventArgs : EventArgs { }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>
    /// 带按钮的单元格编辑器：编辑该列单元格时，编辑框右侧出现按钮
    /// </summary>
    public class RepositoryItemButtonEdit
    {
        public event ButtonPressedEventHandler ButtonClick;

        internal void Attach(Control editor)
        {
            var button = new Button { Text = "...", Dock = DockStyle.Right, Width = 22 };
            button.Click += (s, e) => ButtonClick?.Invoke(this, new ButtonPressedEventArgs());
            editor.Controls.Add(button);
        }
    }
}

namespace DevExpress.XtraGrid
{
    public class GridControl : DataGridView
    {
        public GridControl()
        {
            AutoGenerateColumns = false;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
        }

        public BaseView MainView { get; set; }

        /// <summary>
        /// 离开一行前先结束编辑并校验该行
        /// </summary>
        protected override bool SetCurrentCellAddressCore(int columnIndex, int rowIndex, bool setAnchorCellAddress, bool validateCurrentCell, bool throughMouseClick)
        {
            var current = CurrentCell;
            if (current != null && current.RowIndex != rowIndex && ((GridView)MainView).OptionsBehavior.Editable)
            {
                if (!EndEdit()) return false;
                var e = new DataGridViewCellCancelEventArgs(current.ColumnIndex, current.RowIndex);
                OnRowValidating(e);
                if (e.Cancel) return false;
            }
            return base.SetCurrentCellAddressCore(columnIndex, rowIndex, setAnchorCellAddress, validateCurrentCell, throughMouseClick);
        }

        public List<BaseView> ViewCollection { get; } = new List<BaseView>();

        /// <summary>
        /// The setter casts to DataTable and builds columns from it, so a DataView or list throws
        /// here, unlike DevExpress, which binds those as well.
        /// </summary>
        public new object DataSource
        {
            get { return base.DataSource; }
            set
            {
                ((GridView)MainView).CreateColumns((DataTable)value);
                base.DataSource = value;
            }
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
    }

    public class GridColumn
    {
        internal GridColumn(DataGridViewColumn column) { Column = column; }
        internal DataGridViewColumn Column { get; }
        public string FieldName => Column.DataPropertyName;
        public string Caption { get { return Column.HeaderText; } set { Column.HeaderText = value; } }
        public int Width { get { return Column.Width; } set { Column.Width = value; } }
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public RepositoryItemButtonEdit ColumnEdit { get; set; }
    }

    public class GridColumnCollection : List<GridColumn>
    {
        public GridColumn this[string fieldName] => Find(c => c.FieldName == fieldName);
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public class BaseView : Component { }

    public class ValidateRowEventArgs : EventArgs
    {
        public ValidateRowEventArgs(object row) { Row = row; }
        public object Row { get; }
        public bool Valid { get; set; } = true;
        public string ErrorText { get; set; }
    }

    public delegate void ValidateRowEventHandler(object sender, ValidateRowEventArgs e);

    public class InvalidRowExceptionEventArgs : EventArgs
    {
        public string ErrorText { get; set; }
        public ExceptionMode ExceptionMode { get; set; }
    }

    public delegate void InvalidRowExceptionEventHandler(object sender, InvalidRowExceptionEventArgs e);
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum DrawFocusRectStyle { RowFocus, CellFocus }

    public enum NewItemRowPosition { None, Bottom }

    public class InitNewRowEventArgs : EventArgs
    {
        public InitNewRowEventArgs(int rowHandle) { RowHandle = rowHandle; }
        public int RowHandle { get; }
    }

    public delegate void InitNewRowEventHandler(object sender, InitNewRowEventArgs e);

    public class GridOptionsView
    {
        /// <summary>
        /// These three options are stored but never read in this stub; in DevExpress they control
        /// column sizing, the footer and the group panel.
        /// </summary>
        public bool ColumnAutoWidth { get; set; }
        public bool ShowFooter { get; set; }
        public bool ShowGroupPanel { get; set; }

        /// <summary>
        /// 新增行：Bottom 时在最后一行按 ↓ 键新增一行
        /// </summary>
        public NewItemRowPosition NewItemRowPosition { get; set; }
    }

    public class GridOptionsBehavior
    {
        private readonly GridView view;
        private bool editable = true;

        internal GridOptionsBehavior(GridView view) { this.view = view; }

        /// <summary>
        /// 是否可编辑；设为 false 时关闭当前编辑器
        /// </summary>
        public bool Editable
        {
            get { return editable; }
            set
            {
                editable = value;
                if (!value) view.GridControl?.CancelEdit();
            }
        }
    }

    /// <summary>
    /// 表格视图：列由绑定的 DataTable 生成，编辑、校验事件由 DataGridView 的事件转发
    /// </summary>
    public class GridView : BaseView, ISupportInitialize
    {
        private readonly HashSet<DataGridViewCell> errorCells = new HashSet<DataGridViewCell>();
        private object editorValue;
        private int dirtyRow = -1;

        public GridControl GridControl { get; set; }
        public string Name { get; set; }
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public GridOptionsBehavior OptionsBehavior { get; }
        public GridColumnCollection Columns { get; } = new GridColumnCollection();

        public GridView()
        {
            OptionsBehavior = new GridOptionsBehavior(this);
        }

        public event InitNewRowEventHandler InitNewRow;
        public event BaseContainerValidateEditorEventHandler ValidatingEditor;
        public event ValidateRowEventHandler ValidateRow;
        public event InvalidRowExceptionEventHandler InvalidRowException;

        /// <summary>
        /// Here the style switches DataGridView between cell and full-row selection; in DevExpress
        /// it changes only how focus is drawn, and there are more styles.
        /// </summary>
        public DrawFocusRectStyle FocusRectStyle
        {
            get { return GridControl.SelectionMode == DataGridViewSelectionMode.CellSelect ? DrawFocusRectStyle.CellFocus : DrawFocusRectStyle.RowFocus; }
            set { GridControl.SelectionMode = value == DrawFocusRectStyle.CellFocus ? DataGridViewSelectionMode.CellSelect : DataGridViewSelectionMode.FullRowSelect; }
        }

        public int RowCount => GridControl.Rows.Count;

        public GridColumn FocusedColumn
        {
            get { return GridControl.CurrentCell == null ? null : Columns[GridControl.CurrentCell.ColumnIndex]; }
            set
            {
                if (GridControl.CurrentRow != null && !GridControl.IsCurrentCellInEditMode)
                    GridControl.CurrentCell = GridControl.CurrentRow.Cells[value.Column.Index];
            }
        }

        public bool HasColumnErrors => errorCells.Count > 0;

        public virtual void BeginInit() { }

        public virtual void EndInit()
        {
            GridControl.CellBeginEdit += (s, e) => e.Cancel = !OptionsBehavior.Editable || !Columns[e.ColumnIndex].OptionsColumn.AllowEdit;
            GridControl.KeyDown += GridControl_KeyDown;
            GridControl.EditingControlShowing += (s, e) => Columns[GridControl.CurrentCell.ColumnIndex].ColumnEdit?.Attach(e.Control);
            GridControl.CellValidating += GridControl_CellValidating;
            GridControl.CellEndEdit += GridControl_CellEndEdit;
            GridControl.RowValidating += (s, e) => e.Cancel = e.RowIndex == dirtyRow && !CheckRow();
            GridControl.RowsRemoved += (s, e) => dirtyRow = -1;
        }

        internal void CreateColumns(DataTable table)
        {
            if (Columns.Count > 0 || table == null) return;
            foreach (DataColumn dc in table.Columns)
            {
                var column = new DataGridViewTextBoxColumn { Name = dc.ColumnName, DataPropertyName = dc.ColumnName, HeaderText = dc.ColumnName };
                GridControl.Columns.Add(column);
                Columns.Add(new GridColumn(column));
            }
        }

        public void BestFitColumns()
        {
            GridControl.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        }

        /// <summary>
        /// 新增一行并聚焦
        /// </summary>
        public void AddNewRow()
        {
            if (dirtyRow >= 0 && !CheckRow()) return;
            var table = (DataTable)GridControl.DataSource;
            // The row goes into the table at once, and the handle passed on is its index; in
            // DevExpress a new row stays apart until it is posted and has a special negative
            // handle during InitNewRow.
            table.Rows.Add(table.NewRow());
            int rowHandle = RowCount - 1;
            GridControl.CurrentCell = GridControl.Rows[rowHandle].Cells[0];
            InitNewRow?.Invoke(this, new InitNewRowEventArgs(rowHandle));
        }

        public void SetRowCellValue(int rowHandle, string fieldName, object value)
        {
            GridControl.Rows[rowHandle].Cells[Columns[fieldName].Column.Index].Value = value;
        }

        public void SetFocusedRowCellValue(string fieldName, object value)
        {
            var column = Columns[fieldName].Column;
            if (GridControl.IsCurrentCellInEditMode && GridControl.CurrentCell.ColumnIndex == column.Index)
                GridControl.EditingControl.Text = Convert.ToString(value);
            else
                SetRowCellValue(GridControl.CurrentCell.RowIndex, fieldName, value);
        }

        /// <summary>
        /// 校验当前编辑器的值，有效时返回 true
        /// </summary>
        public bool ValidateEditor()
        {
            return !GridControl.IsCurrentCellInEditMode || GridControl.EndEdit();
        }

        public void PostEditor()
        {
            GridControl.EndEdit();
        }

        /// <summary>
        /// 提交当前行（先校验行）
        /// </summary>
        public void UpdateCurrentRow()
        {
            if (dirtyRow >= 0 && CheckRow()) GridControl.BindingContext[GridControl.DataSource].EndCurrentEdit();
        }

        public void ClearColumnErrors()
        {
            foreach (var cell in errorCells) cell.ErrorText = "";
            errorCells.Clear();
        }

        private void GridControl_KeyDown(object sender, KeyEventArgs e)
        {
            var row = GridControl.CurrentRow;
            // DevExpress shows a blank new-item row to type into; this stub instead adds a row
            // when Down is pressed on the last row or on an empty grid.
            if (e.KeyCode == Keys.Down && OptionsView.NewItemRowPosition == NewItemRowPosition.Bottom && OptionsBehavior.Editable && (row == null || row.Index == RowCount - 1))
                AddNewRow();
        }

        private void GridControl_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (!GridControl.IsCurrentCellInEditMode) return;
            var args = new BaseContainerValidateEditorEventArgs { Value = e.FormattedValue };
            ValidatingEditor?.Invoke(this, args);
            var cell = GridControl.Rows[e.RowIndex].Cells[e.ColumnIndex];
            if (!args.Valid)
            {
                cell.ErrorText = args.ErrorText;
                errorCells.Add(cell);
            }
            e.Cancel = !args.Valid;
            editorValue = args.Value;
        }

        /// <summary>
        /// 保存校验事件修改后的值
        /// </summary>
        private void GridControl_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            var cell = GridControl.Rows[e.RowIndex].Cells[e.ColumnIndex];
            if (!Equals(cell.Value, editorValue)) cell.Value = editorValue;
            dirtyRow = e.RowIndex;
        }

        private bool CheckRow()
        {
            var args = new ValidateRowEventArgs(GridControl.Rows[dirtyRow].DataBoundItem);
            ValidateRow?.Invoke(this, args);
            if (args.Valid)
            {
                dirtyRow = -1;
                return true;
            }
            var exception = new InvalidRowExceptionEventArgs { ErrorText = args.ErrorText };
            InvalidRowException?.Invoke(this, exception);
            if (exception.ExceptionMode == ExceptionMode.DisplayError) MessageBox.Show(exception.ErrorText);
            return false;
        }
    }
}
