/*
 * Grid helpers: one sizes a view's columns to fit their content, the other wraps a table copy in a
 * new DataSet.
 */
using System.Data;
using DevExpress.XtraGrid.Views.Grid;

namespace Torvoza.Common
{
    /// <summary>
    /// 通用方法
    /// </summary>
    public static class GenericCommon
    {
        /// <summary>
        /// 表格列宽自适应
        /// </summary>
        public static void GridViewBestFitColumns(GridView gridView)
        {
            gridView.BestFitColumns();
        }

        /// <summary>
        /// 将表的副本放入新的 DataSet
        /// </summary>
        public static DataSet GetDataTableDataSet(DataTable dt)
        {
            var ds = new DataSet();
            // A table can belong to only one DataSet, so the copy is added; DataTable.Copy keeps
            // row states, so added, changed and deleted rows survive.
            ds.Tables.Add(dt.Copy());
            return ds;
        }
    }
}
