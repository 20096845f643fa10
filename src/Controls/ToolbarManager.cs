/*
 * Adds captioned buttons for ToolbarItems to a FormBill's toolbar and enables them by edit state.
 * Each button is stored under its item, so an item can be added only once; a second call throws
 * from Dictionary.Add after the button is already on the toolbar.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Torvoza.Core;

namespace Torvoza.Controls
{
    /// <summary>
    /// 工具栏按钮
    /// </summary>
    public enum ToolbarItems
    {
        New,
        Modify,
        Save,
        Cancel,
        Import
    }

    /// <summary>
    /// 工具栏管理：向窗口的工具栏添加按钮，并按编辑状态设置按钮
    /// </summary>
    public class ToolbarManager
    {
        private static readonly Dictionary<ToolbarItems, string> captions = new Dictionary<ToolbarItems, string>
        {
            { ToolbarItems.New, "新增" },
            { ToolbarItems.Modify, "修改" },
            { ToolbarItems.Save, "保存" },
            { ToolbarItems.Cancel, "取消" },
            { ToolbarItems.Import, "导入" }
        };
        private readonly Dictionary<ToolbarItems, ToolStripButton> items = new Dictionary<ToolbarItems, ToolStripButton>();
        private readonly FormBill form;

        public ToolbarManager(FormBill form)
        {
            this.form = form;
        }

        /// <summary>
        /// 添加按钮
        /// </summary>
        public void AddBarItem(ToolbarItems item, ItemClickEventHandler handler)
        {
            var button = new ToolStripButton(captions[item]) { Name = item.ToString(), ImageKey = item.ToString(), TextImageRelation = TextImageRelation.ImageBeforeText };
            // Adapts the ToolStrip Click to ItemClickEventHandler and passes the button as both
            // sender and Item.
            button.Click += (s, e) => handler(button, new ItemClickEventArgs(button));
            form.Toolbar.Items.Add(button);
            items.Add(item, button);
        }

        public ToolStripButton GetBarItem(ToolbarItems item)
        {
            // Throws KeyNotFoundException for an item that was never added.
            return items[item];
        }

        /// <summary>
        /// 浏览时新增、修改可用；新增或修改时保存、取消可用
        /// </summary>
        public void SetBarItemStatus(EditStatus editStatus)
        {
            // With Disable, New, Modify and Import are enabled while Save and Cancel are disabled;
            // Add or Edit reverses that.
            var editing = editStatus != EditStatus.Disable;
            foreach (var item in items)
                item.Value.Enabled = item.Key == ToolbarItems.Save || item.Key == ToolbarItems.Cancel ? editing : !editing;
        }
    }
}
