/*
 * Base window for bill forms that builds an image list, a context menu, a top ToolStrip drawing
 * its images from that list, and a status bar. ToolbarManager sets each added button's ImageKey to
 * the item name, so images keyed New, Save and so on show on the matching buttons.
 * CurrentEditStatus is a plain stored value here.
 */
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Torvoza.Core;

namespace Torvoza.Controls
{
    /// <summary>
    /// 单据窗口基类：顶部工具栏、底部状态栏、工具栏图标
    /// </summary>
    public class FormBill : XtraForm
    {
        private readonly StatusStrip statusBar = new StatusStrip();
        protected ImageList imageList1;
        protected PopupMenu popupMenuContext;

        public FormBill()
        {
            imageList1 = new ImageList(new Container());
            popupMenuContext = new PopupMenu();
            Toolbar = new ToolStrip { ImageList = imageList1 };
            Controls.Add(statusBar);
            Controls.Add(Toolbar);
        }

        /// <summary>
        /// 顶部工具栏，由 ToolbarManager 填充
        /// </summary>
        public ToolStrip Toolbar { get; }

        /// <summary>
        /// 当前编辑状态
        /// </summary>
        public EditStatus CurrentEditStatus { get; set; }

        /// <summary>
        /// 是否显示状态栏
        /// </summary>
        public bool StatusBarVisible
        {
            get { return statusBar.Visible; }
            set { statusBar.Visible = value; }
        }
    }
}
