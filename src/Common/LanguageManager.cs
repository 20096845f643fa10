/*
 * Sets grid column captions from a field-name-to-text map; GetLanguage returns the text it is
 * given unchanged, so moduleID and key have no effect.
 */
using System.Collections.Generic;
using DevExpress.XtraGrid.Views.Grid;

namespace Torvoza.Common
{
    /// <summary>
    /// 多语言管理（只提供代码自身的语言）
    /// </summary>
    public static class LanguageManager
    {
        /// <summary>
        /// 设置表格列标题
        /// </summary>
        public static void GridViewSetCaption(GridView gridView, string moduleID, Dictionary<string, string> dictCaption)
        {
            foreach (var item in dictCaption)
            {
                // A key with no matching column gives null here and is skipped.
                var column = gridView.Columns[item.Key];
                if (column != null) column.Caption = GetLanguage(moduleID, item.Key, item.Value);
            }
        }

        /// <summary>
        /// 取得文字
        /// </summary>
        public static string GetLanguage(string moduleID, string key, string text)
        {
            return text;
        }
    }
}
