/*
 * Keeps a grid of per-channel payment-terminal settings (channel code, machine number, terminal
 * number, POS port, IP and key), loaded from and saved through the ChinaBankConfigManager agent.
 * On load the form builds its toolbar, fetches the current user's rows into _DsMain, binds the
 * ChinaBankConfig table to the grid and caches the user's channel list in dtCustomer for lookups
 * and validation. Toolbar handlers move the form between EditStatus.Disable, Add and Edit, and
 * SetControlStatus switches grid editing and the Import button to match. Saving and Excel import
 * apply the same rules: a channel code is required, at least one of the four terminal fields must
 * be filled, and channel plus machine number must be unique.
 */
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Torvoza.Common;
using Torvoza.Controls;
using Torvoza.Core;
using Torvoza.Eip.BillExchange;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Torvoza.Eip
{
    /// <summary>
    /// 中国银行支付窗口账号配置
    /// </summary>
    public class ChinaBankConfigManagerForm : FormBill
    {
        /// <summary>
        /// Channel list for the current user, loaded on first Load only if still null. It backs the
        /// channel picker and the check in GvConfig_ValidatingEditor, so both accept only codes
        /// present here.
        /// </summary>
        DataTable dtCustomer;

        /// <summary>
        /// Table name used on both sides: ShowData binds the table of this name, and Save renames
        /// table 0 to it before sending.
        /// </summary>
        const string MAINTABLE = "ChinaBankConfig";
        const string ModuleID = "ChinaBankConfigManager";
        private DevGridControl dgConfig;
        private DevGridView gvConfig;

        /// <summary>
        /// Holds the latest server result. ShowData replaces it whole and the grid's DataSource is
        /// its MAINTABLE table, so edits in the grid are edits to this set.
        /// </summary>
        private DataSet _DsMain = null;
        private ToolbarManager _BarManager = null;
        private readonly Dictionary<string, DataTable> dictCustMachine = new Dictionary<string, DataTable>();//记录出货方对应的机器
        private IContainer components = null;

        #region 构造函数
        /// <summary>
        /// Toolbar, captions and data are set up in the Load handler, after InitializeComponent has
        /// created the grid. The footer the designer turns on is hidden again here.
        /// </summary>
        public ChinaBankConfigManagerForm()
        {
            InitializeComponent();
            this.Load += ChinaBankConfigManagerForm_Load;

            this.StatusBarVisible = false;
            gvConfig.OptionsView.ShowFooter = false;
        }

        private void ChinaBankConfigManagerForm_Load(object sender, EventArgs e)
        {
            this.ToolbarSetting();

            // Rows left from an earlier binding are cleared before ShowData rebinds the grid to a
            // fresh table.
            if (dgConfig.DataSource != null) ((DataTable)dgConfig.DataSource).Rows.Clear();
            this.ShowData();

            // Maps field names to default captions; LanguageManager may replace them with texts
            // stored for this module.
            var dict = new Dictionary<string, string>() {
                { "Customer_ID", "渠道编号" },
                { "Abbrev", "渠道简称" },
                { "MachineID", "机器号" },
                { "TermNo", "终端号" },
                { "PosPort", "POS机端口" },
                { "PosIP", "POS机IP" },
                { "PosKey", "POS机KEY" }
            };
            LanguageManager.GridViewSetCaption(gvConfig, ModuleID, dict);

            // Customer_ID cells get a button editor whose button opens the channel picker; a typed
            // code is still checked in GvConfig_ValidatingEditor.
            RepositoryItemButtonEdit RibeCust = new RepositoryItemButtonEdit();
            RibeCust.ButtonClick += RibeCust_ButtonClick;
            gvConfig.Columns["Customer_ID"].ColumnEdit = RibeCust;

            gvConfig.BestFitColumns();

            //渠道
            if (dtCustomer == null) dtCustomer = BusinessCommon.GetCustomerList(GlobalObject.UserID);

            //设置为显示状态
            this.SetControlStatus(CurrentEditStatus);

            //设置
            gvConfig.FocusRectStyle = DrawFocusRectStyle.CellFocus;
            // Editing is switched off again after SetControlStatus, so the grid starts read-only
            // whatever CurrentEditStatus held; the loop below also clears each column's AllowEdit.
            gvConfig.OptionsBehavior.Editable = false;
            gvConfig.AllowAddRow = false;

            GenericCommon.GridViewBestFitColumns(gvConfig);
            // Widths are fitted to content first, then Customer_ID and MachineID get 15 more and
            // every column is raised to at least 80. For example, a fitted width of 60 becomes 80,
            // and a MachineID fitted at 70 becomes 85.
            var minWidth = 80;
            foreach (GridColumn gc in gvConfig.Columns)
            {
                gc.OptionsColumn.AllowEdit = false;

                if (new[] { "Customer_ID", "MachineID" }.Contains(gc.FieldName))
                    gc.Width += 15;

                if (gc.Width < minWidth)
                    gc.Width = minWidth;
            }
        }

        /// <summary>
        /// New switches to Add mode. A blank row is added only when the grid is empty; otherwise
        /// rows are added through the grid, since SetControlStatus(true) turns AllowAddRow on.
        /// </summary>
        private void ToolbarNew_Click(object sender, ItemClickEventArgs e)
        {
            this.CurrentEditStatus = EditStatus.Add;
            this.SetControlStatus(CurrentEditStatus);

            if (gvConfig.RowCount == 0) gvConfig.AddNewRow();
        }

        /// <summary>
        /// Modify only unlocks the grid; nothing is reloaded, so edits apply to the rows already
        /// bound.
        /// </summary>
        private void ToolbarModify_Click(object sender, ItemClickEventArgs e)
        {
            this.CurrentEditStatus = EditStatus.Edit;
            this.SetControlStatus(CurrentEditStatus);
        }

        /// <summary>
        /// Steps run in order: validate and post the active cell editor, commit the current row
        /// (which raises ValidateRow), then stop if any column error remains or CheckBeforeSave
        /// fails.
        /// </summary>
        private void ToolbarSave_Click(object sender, ItemClickEventArgs e)
        {
            if (gvConfig.ValidateEditor())
            {
                gvConfig.PostEditor();
                gvConfig.UpdateCurrentRow();

                if (!gvConfig.HasColumnErrors)
                {
                    if (!this.CheckBeforeSave()) return;

                    // The whole dataset is sent, including rows CheckBeforeSave marked deleted.
                    // AcceptChanges afterwards makes the saved state the new baseline, so a later
                    // Cancel only undoes edits made after this save.
                    _DsMain.Tables[0].TableName = MAINTABLE;
                    Fgs.Agent.ChinaBankConfigManager.Save(_DsMain);
                    _DsMain.AcceptChanges();

                    this.CurrentEditStatus = EditStatus.Disable;
                    this.SetControlStatus(CurrentEditStatus);

                    //写操作日志
                    BusinessCommon.RecordOperateLogData(0, "Torvoza.Eip.ChinaBankConfigManager.dll", "中国银行支付信息配置", "保存");
                }
            }
        }

        private void ToolbarCancel_Click(object sender, ItemClickEventArgs e)
        {
            this.CurrentEditStatus = EditStatus.Disable;
            this.SetControlStatus(CurrentEditStatus);

            // Cancel drops column errors and rejects all uncommitted changes on the bound table.
            // Rows return to their state after the last load or save, and added rows are removed.
            gvConfig.ClearColumnErrors();
            ((DataTable)dgConfig.DataSource).RejectChanges();
        }

        /// <summary>
        /// 导入Excel数据
        /// </summary>
        private void ToolbarImport_Click(object sender, ItemClickEventArgs e)
        {
            // Reads an Excel sheet chosen in BillBatchImportForm, checks rows locally and on the
            // server, and saves only when no row failed; otherwise it shows the failed rows with
            // reasons and saves nothing. The finally block closes the waiting form on every exit,
            // including the early returns.
            FormWaiting formWaiting = new FormWaiting();
            try
            {
                using BillBatchImportForm form = new BillBatchImportForm(Text, Text)
                {
                    ImportFields = new List<ImportField>() {
                        new ImportField() { FieldName = "渠道编号", Remark = "", OrderIndex = 0, AllowEmpty = false, Select = true },
                        new ImportField() { FieldName = "机器号", Remark = "", OrderIndex = 1, AllowEmpty = false, Select = true },
                        new ImportField() { FieldName = "终端号", Remark = "", OrderIndex = 2, AllowEmpty = true, Select = true },
                        new ImportField() { FieldName = "POS机端口", Remark = "", OrderIndex = 3, AllowEmpty = true, Select = true },
                        new ImportField() { FieldName = "POS机IP", Remark = "", OrderIndex = 4, AllowEmpty = true, Select = true },
                        new ImportField() { FieldName = "POS机KEY", Remark = "", OrderIndex = 5, AllowEmpty = true, Select = true } } };
                // Cancelling the dialog returns at once; the waiting form is shown only after the
                // user confirms.
                if (form.ShowDialog() == DialogResult.OK)
                {
                    Application.DoEvents();
                    formWaiting = new FormWaiting();
                    formWaiting.Show();
                }
                else return;

                // Failed rows are collected here with an ErrorInfo reason instead of stopping the
                // import, so one run reports every problem it finds.
                var dtWrongData = new DataTable();
                dtWrongData.Columns.Add("Customer_ID", typeof(string));
                dtWrongData.Columns.Add("MachineID", typeof(string));
                dtWrongData.Columns.Add("TermNo", typeof(string));
                dtWrongData.Columns.Add("PosPort", typeof(string));
                dtWrongData.Columns.Add("PosIP", typeof(string));
                dtWrongData.Columns.Add("PosKey", typeof(string));
                dtWrongData.Columns.Add("ErrorInfo", typeof(string));

                // Clone copies the bound table's schema but none of its rows, so the duplicate
                // check below compares only rows within this file.
                DataTable dtImport = _DsMain.Tables[MAINTABLE].Clone();

                IWorkbook workbook = null;
                ISheet sheet = null;
                using (FileStream fileStream = new FileStream(form.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    FileInfo file = new FileInfo(form.FileName);
                    // Only .xls and .xlsx are accepted, compared without case; WorkbookFactory
                    // picks the matching NPOI workbook type from the stream.
                    if (file.Extension.Equals(".xls", StringComparison.InvariantCultureIgnoreCase) || file.Extension.Equals(".xlsx", StringComparison.InvariantCultureIgnoreCase))
                        workbook = WorkbookFactory.Create(fileStream);
                    else
                    {
                        BusinessCommon.ShowMessage(LanguageManager.GetLanguage("LConferenceBillManage", "LConferenceBillManage69", "文件格式错误，请检查！"));
                        return;
                    }

                    // The sheet is looked up by the name chosen in the import dialog; a missing
                    // sheet ends the import with a message.
                    sheet = workbook.GetSheet(form.SheetName);
                    if (sheet == null)
                    {
                        BusinessCommon.ShowMessage(LanguageManager.GetLanguage(ModuleID, "Public100", "工作表不正确，请检查！"));
                        return;
                    }

                    // The bar length is the number of rows below the header. With a header at row 0
                    // and data in rows 1 to 10, that gives 10.
                    formWaiting.ProgressBarLength = sheet.LastRowNum - sheet.FirstRowNum;

                    //创建字典（字段顺序和名称）
                    var dictImportField = new Dictionary<int, string>();
                    dictImportField.Clear();
                    var firstRow = sheet.GetRow(sheet.FirstRowNum);
                    // Every header cell is read into the map from column index to caption, so a
                    // required column is found wherever it stands.
                    for (int i = 0; i < firstRow.LastCellNum; i++)
                    {
                        // Each header cell is converted and trimmed, and captions are later
                        // matched exactly, so a header with other wording counts as missing.
                        var str = firstRow.GetCell(i).ConvertToString().Trim();
                        if (str != null) dictImportField.Add(i, str);
                    }

                    //导入需要的字段
                    var arrDefaultField = new[] { "渠道编号", "机器号", "终端号", "POS机端口", "POS机IP", "POS机KEY" };
                    // All six captions must be present, the optional ones too. The first missing
                    // one is reported and the import stops before any data row is read.
                    foreach (var str in arrDefaultField)
                    {
                        if (!dictImportField.ContainsValue(str))
                        {
                            BusinessCommon.ShowMessage("缺少导入字段：[" + str + "]！");
                            return;
                        }
                    }

                    //导入excel数据 行
                    for (int rowIndex = sheet.FirstRowNum + 1; rowIndex <= sheet.LastRowNum; rowIndex++)
                    {
                        string strCustomer_ID;//渠道编号
                        string strMachineID;//机器号

                        // Data starts on the row after the header. Rows NPOI does not store come
                        // back null and are skipped, but they still advance the progress bar.
                        IRow row = sheet.GetRow(rowIndex);
                        if (row == null) { formWaiting.SetProgressValue(); continue; }

                        // Each cell is found by looking up its caption's column index in the
                        // header map, so column order in the sheet does not matter.
                        strCustomer_ID = row.GetCell(dictImportField.FirstOrDefault(q => q.Value == "渠道编号").Key).ConvertToString().Trim();
                        strMachineID = row.GetCell(dictImportField.FirstOrDefault(q => q.Value == "机器号").Key).ConvertToString().Trim();
                        var strTermNo = row.GetCell(dictImportField.FirstOrDefault(q => q.Value == "终端号").Key).ConvertToString().Trim();
                        var strPosPort = row.GetCell(dictImportField.FirstOrDefault(q => q.Value == "POS机端口").Key).ConvertToString().Trim();
                        var strPosIP = row.GetCell(dictImportField.FirstOrDefault(q => q.Value == "POS机IP").Key).ConvertToString().Trim();
                        var strPosKey = row.GetCell(dictImportField.FirstOrDefault(q => q.Value == "POS机KEY").Key).ConvertToString().Trim();

                        // A row whose six values are all blank is ignored without an error.
                        if (string.IsNullOrWhiteSpace(strCustomer_ID) && string.IsNullOrWhiteSpace(strMachineID) //当前行为空行
                            && string.IsNullOrWhiteSpace(strTermNo) && string.IsNullOrWhiteSpace(strPosPort) && string.IsNullOrWhiteSpace(strPosIP) && string.IsNullOrWhiteSpace(strPosKey))
                            continue;

                        // Checks run in order and each row gets at most one reason: missing
                        // channel code first, then all four terminal fields blank, then a repeated
                        // channel plus machine number.
                        if (string.IsNullOrWhiteSpace(strCustomer_ID))
                        {
                            dtWrongData.Rows.Add(strCustomer_ID, strMachineID, strTermNo, strPosPort, strPosIP, strPosKey, "渠道编号不能为空");
                        }
                        else if (string.IsNullOrWhiteSpace(strTermNo) && string.IsNullOrWhiteSpace(strPosPort) && string.IsNullOrWhiteSpace(strPosIP) && string.IsNullOrWhiteSpace(strPosKey))
                        {
                            dtWrongData.Rows.Add(strCustomer_ID, strMachineID, strTermNo, strPosPort, strPosIP, strPosKey, "终端号、POS机端口、POS机IP、POS机KEY不能同时为空");
                        }
                        else
                        {
                            //剔除重复数据
                            var arrRows = dtImport.AsEnumerable().Where(x => ConvertService.ConvertToString(x["Customer_ID"]).Trim().Equals(strCustomer_ID, StringComparison.InvariantCultureIgnoreCase)
                                        && ConvertService.ConvertToString(x["MachineID"]).Trim().Equals(strMachineID, StringComparison.InvariantCultureIgnoreCase)).ToArray();
                            // Keys compare trimmed values without case, so A01/m1 and a01/M1 are
                            // the same key; the first occurrence is kept and later ones are
                            // reported.
                            if (arrRows.Length > 0) { dtWrongData.Rows.Add(strCustomer_ID, strMachineID, strTermNo, strPosPort, strPosIP, strPosKey, "渠道编号+机器号数据重复"); }
                            else
                            {
                                // Abbrev is left empty here; it is filled from the server's
                                // Customer table after CheckImportData.
                                var drImport = dtImport.NewRow();
                                drImport["Customer_ID"] = strCustomer_ID;
                                drImport["MachineID"] = strMachineID;
                                drImport["TermNo"] = strTermNo;
                                drImport["PosPort"] = strPosPort;
                                drImport["PosIP"] = strPosIP;
                                drImport["PosKey"] = strPosKey;
                                dtImport.Rows.Add(drImport);

                                formWaiting.SetProgressValue();
                            }
                        }
                    }
                    fileStream.Close();
                }

                //检查导入数据
                if (dtImport.Rows.Count > 0)
                {
                    // The server check returns a DataSet with ErrorData and Customer tables; each
                    // ErrorData row carries its reason in a column also named ErrorData.
                    DataSet dsMap = Fgs.Agent.ChinaBankConfigManager.CheckImportData(GenericCommon.GetDataTableDataSet(dtImport));

                    //错误数据处理
                    if (dsMap.Tables["ErrorData"].Rows.Count > 0)
                    {
                        foreach (DataRow item in dsMap.Tables["ErrorData"].Rows)
                        {
                            // Import rows sharing a server error's channel and machine key are
                            // removed before the error row is copied into the report.
                            dtImport.AsEnumerable().Where(x => ConvertService.ConvertToString(x["Customer_ID"]).Trim().Equals(ConvertService.ConvertToString(item["Customer_ID"]).Trim(), StringComparison.InvariantCultureIgnoreCase)
                                        && ConvertService.ConvertToString(x["MachineID"]).Trim().Equals(ConvertService.ConvertToString(item["MachineID"]).Trim(), StringComparison.InvariantCultureIgnoreCase))
                                .ToList().ForEach(x => dtImport.Rows.Remove(x));
                            dtImport.AcceptChanges();

                            var dr = dtWrongData.NewRow();
                            dr["Customer_ID"] = item["Customer_ID"];
                            dr["MachineID"] = item["MachineID"];
                            dr["TermNo"] = item["TermNo"];
                            dr["PosPort"] = item["PosPort"];
                            dr["PosIP"] = item["PosIP"];
                            dr["PosKey"] = item["PosKey"];
                            dr["ErrorInfo"] = item["ErrorData"];
                            dtWrongData.Rows.Add(dr);
                        }
                    }

                    //客户数据更新
                    if (dsMap.Tables["Customer"].Rows.Count > 0)
                    {
                        foreach (DataRow item in dsMap.Tables["Customer"].Rows)
                        {
                            // For each channel the server returns, matching rows (ignoring case)
                            // take Customer_ID as the server gave it and the server's Abbrev. For
                            // example, a row typed as a01 takes the code's returned spelling.
                            dtImport.AsEnumerable().Where(x => ConvertService.ConvertToString(x["Customer_ID"]).Trim().Equals(ConvertService.ConvertToString(item["Customer_ID"]).Trim(), StringComparison.InvariantCultureIgnoreCase))
                                .ToList().ForEach(x =>
                                {
                                    x["Customer_ID"] = ConvertService.ConvertToString(item["Customer_ID"]).Trim();
                                    x["Abbrev"] = ConvertService.ConvertToString(item["Abbrev"]).Trim();
                                });
                        }
                    }
                }

                // Any failed row, local or from the server, blocks the whole import: only the
                // report is shown and nothing is saved.
                if (dtWrongData.Rows.Count > 0)
                {
                    using GridViewerForm formWrongData = new GridViewerForm(dtWrongData)
                    {
                        IsVisibleOfExport = false,
                        Size = new System.Drawing.Size(800, 500),
                        FieldListStrings = "Customer_ID,MachineID,TermNo,PosPort,PosIP,PosKey,ErrorInfo",
                        FieldCaptionListStrings = "渠道编号,机器号,终端号,POS机端口,POS机IP,POS机KEY,错误信息",
                    };
                    formWrongData.ShowDialog();
                }
                else
                {
                    // The imported rows are saved on their own, then ShowData reloads from the
                    // server and replaces _DsMain.
                    Fgs.Agent.ChinaBankConfigManager.Save(GenericCommon.GetDataTableDataSet(dtImport));
                    BusinessCommon.RecordOperateLogData(0, "Torvoza.Eip.ChinaBankConfigManager.dll", "中国银行支付信息配置", "导入");
                    ShowData();
                }
            }
            finally
            {
                // Closes whichever waiting form instance is current when the method leaves.
                formWaiting?.Close();
            }
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// 设置工具栏
        /// </summary>
        private void ToolbarSetting()
        {
            // Binds each toolbar button to its handler. SetControlStatus uses _BarManager, so this
            // must run before the first SetControlStatus call, as Load does.
            _BarManager = new ToolbarManager(this);
            _BarManager.AddBarItem(ToolbarItems.New, ToolbarNew_Click);
            _BarManager.AddBarItem(ToolbarItems.Modify, ToolbarModify_Click);
            _BarManager.AddBarItem(ToolbarItems.Save, ToolbarSave_Click);
            _BarManager.AddBarItem(ToolbarItems.Cancel, ToolbarCancel_Click);
            _BarManager.AddBarItem(ToolbarItems.Import, ToolbarImport_Click);
        }

        /// <summary>
        /// 显示界面数据
        /// </summary>
        private void ShowData()
        {
            // Find receives a one-row table holding the user number, and its result replaces
            // _DsMain. AcceptChanges marks every row unchanged, so Cancel and GetChanges start
            // from the loaded data.
            DataTable dt = new DataTable();
            dt.Columns.Add("UserNo", typeof(string));
            DataRow dr = dt.NewRow();
            dr["UserNo"] = GlobalObject.UserID;
            dt.Rows.Add(dr);

            DataSet ds = new DataSet();
            ds.Tables.Add(dt);
            _DsMain = Fgs.Agent.ChinaBankConfigManager.Find(ds);
            _DsMain.AcceptChanges();
            dgConfig.DataSource = _DsMain.Tables[MAINTABLE];
        }

        /// <summary>
        /// 编辑状态时，保存前的检测
        /// </summary>
        /// <returns></returns>
        private bool CheckBeforeSave()
        {
            // Rows in which every column is blank are first marked deleted, so the checks skip
            // them and saving removes them.
            DataTable dt = (DataTable)dgConfig.DataSource;

            dt.AsEnumerable().Where(a => a.RowState != DataRowState.Deleted).
                Where(dr => dt.Columns.Cast<DataColumn>().All(col => string.IsNullOrWhiteSpace(ConvertService.ConvertToString(dr[col.ColumnName]))))
            .ToList().ForEach(r => r.Delete());

            // Walks back from the last row and skips deleted or detached rows; the first failing
            // row stops the save with a message.
            for (int i = dt.Rows.Count - 1; i >= 0; i--)
            {
                var dr = dt.Rows[i];
                if (dr.RowState == DataRowState.Deleted || dr.RowState == DataRowState.Detached) continue;

                if (string.IsNullOrWhiteSpace(ConvertService.ConvertToString(dr["Customer_ID"])))
                {
                    BusinessCommon.ShowMessage("渠道不能为空，请检查！");
                    return false;
                }

                if (string.IsNullOrWhiteSpace(ConvertService.ConvertToString(dr["TermNo"]))
                    && string.IsNullOrWhiteSpace(ConvertService.ConvertToString(dr["PosPort"]))
                    && string.IsNullOrWhiteSpace(ConvertService.ConvertToString(dr["PosIP"]))
                    && string.IsNullOrWhiteSpace(ConvertService.ConvertToString(dr["PosKey"])))
                {
                    BusinessCommon.ShowMessage("终端号、POS机端口、POS机IP、POS机KEY不能同时为空，请检查！");
                    return false;
                }
            }

            // DefaultView hides deleted rows, so this compares live rows with distinct channel
            // plus machine pairs. For example, pairs (C1,M1), (C1,M1), (C2,M1) give 3 against 2
            // and fail.
            if (dt.DefaultView.Count != dt.DefaultView.ToTable(true, "Customer_ID", "MachineID").Rows.Count)
            {
                BusinessCommon.ShowMessage("渠道编号+机器号不能重复，请检查！");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 设置窗口状态
        /// </summary>
        /// <param name="currentEditStatus"></param>
        private void SetControlStatus(EditStatus currentEditStatus)
        {
            // Add and Edit unlock every column, then lock Abbrev again because it is filled from
            // the channel lookup. Import is enabled only in Disable, so it cannot start while the
            // grid is in an edit state.
            switch (currentEditStatus)
            {
                case EditStatus.Disable:
                    this.SetControlStatus(false);
                    break;
                case EditStatus.Add:
                case EditStatus.Edit:
                    this.SetControlStatus(true);

                    gvConfig.Columns["Abbrev"].OptionsColumn.AllowEdit = false;
                    break;
            }
            _BarManager.SetBarItemStatus(currentEditStatus);
            _BarManager.GetBarItem(ToolbarItems.Import).Enabled = currentEditStatus == EditStatus.Disable;
        }

        /// <summary>
        /// 设置控制状态
        /// </summary>
        /// <param name="bl">是否可编辑</param>
        private void SetControlStatus(bool bl)
        {
            // Sets grid editing, row adding and every column's AllowEdit to the same flag.
            gvConfig.OptionsBehavior.Editable = bl;
            gvConfig.AllowAddRow = bl;

            foreach (GridColumn gc in gvConfig.Columns)
            {
                gc.OptionsColumn.AllowEdit = bl;
            }
        }
        #endregion

        #region 事件处理
        /// <summary>
        /// Opens the channel picker over dtCustomer and writes the chosen code and short name into
        /// the focused row; ValidateEditor then runs GvConfig_ValidatingEditor on the new value.
        /// </summary>
        private void RibeCust_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            SelectForm formSelect = new SelectForm()
            {
                FilterTable = dtCustomer,
                FilterFieldID = "Customer_ID",
                FilterTagID = "渠道编号",
                FieldCaptionList = new string[] { "渠道编号", "渠道简称", "渠道名称" },
                FieldList = new string[] { "Customer_ID", "Abbrev", "Customer_Na" }
            };
            if (formSelect.ShowDialog() == DialogResult.OK)
            {
                gvConfig.SetFocusedRowCellValue("Customer_ID", ConvertService.ConvertToString(formSelect.DataRowReturn["Customer_ID"]).Trim());
                gvConfig.SetFocusedRowCellValue("Abbrev", ConvertService.ConvertToString(formSelect.DataRowReturn["Abbrev"]).Trim());

                gvConfig.ValidateEditor();
            }
        }

        /// <summary>
        /// New rows start with focus on the channel column and MachineID set to an empty string. A
        /// row left without a machine number therefore holds an empty string, not DBNull, in the
        /// key used by the duplicate checks.
        /// </summary>
        private void GvConfig_InitNewRow(object sender, InitNewRowEventArgs e)
        {
            gvConfig.FocusedColumn = gvConfig.Columns["Customer_ID"];
            gvConfig.SetRowCellValue(e.RowHandle, "MachineID", "");
        }

        /// <summary>
        /// Each edited value loses trailing spaces. A non-blank Customer_ID must match a dtCustomer
        /// code, ignoring case and trailing spaces; on a match the cell takes the list's spelling
        /// and Abbrev is filled, otherwise the edit is rejected. Blank values pass unchecked.
        /// </summary>
        private void GvConfig_ValidatingEditor(object sender, BaseContainerValidateEditorEventArgs e)
        {
            gvConfig.ClearColumnErrors();

            var Value = ConvertService.ConvertToString(e.Value).TrimEnd();

            if (gvConfig.FocusedColumn.FieldName == "Customer_ID" && !string.IsNullOrWhiteSpace(Value))
            {
                DataRow dr = dtCustomer.AsEnumerable().FirstOrDefault(x => ConvertService.ConvertToString(x["Customer_ID"]).TrimEnd().Equals(Value, StringComparison.OrdinalIgnoreCase));
                if (dr == null)
                {
                    e.Valid = false;
                    e.ErrorText = "该渠道编号不存在";
                    return;
                }
                else
                {
                    Value = ConvertService.ConvertToString(dr["Customer_ID"]).Trim();
                    gvConfig.SetFocusedRowCellValue("Abbrev", ConvertService.ConvertToString(dr["Abbrev"]).Trim());
                }
            }

            e.Value = Value;
        }

        /// <summary>
        /// First only added rows are checked: if they repeat a channel plus machine pair, adding
        /// more rows is blocked but the row still passes. Otherwise adding is allowed again and the
        /// whole table is checked, and any repeat rejects the row.
        /// </summary>
        private void GvConfig_ValidateRow(object sender, ValidateRowEventArgs e)
        {
            var dtNew = this._DsMain.Tables[0].GetChanges(DataRowState.Added);
            var columnNames = new[] { "Customer_ID", "MachineID" };
            if (dtNew != null && dtNew.Rows.Count != dtNew.DefaultView.ToTable(true, columnNames).Rows.Count)
            {
                gvConfig.AllowAddRow = false;
            }
            else
            {
                gvConfig.AllowAddRow = true;

                var dvAll = new DataView(this._DsMain.Tables[0]);
                if (dvAll.Count != dvAll.ToTable(true, columnNames).Rows.Count)
                {
                    BusinessCommon.ShowMessage("渠道编号+机器号不能重复！");
                    e.Valid = false;
                    return;
                }
            }
        }

        /// <summary>
        /// NoAction stops the grid from showing its own prompt for a rejected row, since
        /// ValidateRow has already shown a message.
        /// </summary>
        private void GvConfig_InvalidRowException(object sender, InvalidRowExceptionEventArgs e)
        {
            e.ExceptionMode = ExceptionMode.NoAction;
        }
        #endregion

        #region 界面设计
        /// <summary>
        /// Disposes the designer components before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup: creates the grid and its view, names the inherited imageList1 entries,
        /// and wires the grid's new-row and validation handlers. Constructor code that changes
        /// these settings runs after it.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChinaBankConfigManagerForm));
            this.dgConfig = new Torvoza.Controls.DevGridControl();
            this.gvConfig = new Torvoza.Controls.DevGridView();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuContext)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgConfig)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvConfig)).BeginInit();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.Images.SetKeyName(0, "First");
            this.imageList1.Images.SetKeyName(1, "Previous");
            this.imageList1.Images.SetKeyName(2, "Next");
            this.imageList1.Images.SetKeyName(3, "Last");
            this.imageList1.Images.SetKeyName(4, "New");
            this.imageList1.Images.SetKeyName(5, "Modify");
            this.imageList1.Images.SetKeyName(6, "Delete");
            this.imageList1.Images.SetKeyName(7, "Save");
            this.imageList1.Images.SetKeyName(8, "Cancel");
            this.imageList1.Images.SetKeyName(9, "Find");
            this.imageList1.Images.SetKeyName(10, "Print");
            this.imageList1.Images.SetKeyName(11, "Post");
            this.imageList1.Images.SetKeyName(12, "Exit");
            this.imageList1.Images.SetKeyName(13, "GoodsSize");
            this.imageList1.Images.SetKeyName(14, "Info");
            this.imageList1.Images.SetKeyName(15, "Barcode");
            this.imageList1.Images.SetKeyName(16, "Copy");
            this.imageList1.Images.SetKeyName(17, "Export");
            this.imageList1.Images.SetKeyName(18, "Import");
            this.imageList1.Images.SetKeyName(19, "AssignSize");
            this.imageList1.Images.SetKeyName(20, "Disabled");
            this.imageList1.Images.SetKeyName(21, "Charge");
            this.imageList1.Images.SetKeyName(22, "CheckBox");
            // 
            // dgConfig
            // 
            this.dgConfig.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgConfig.Location = new System.Drawing.Point(0, 31);
            this.dgConfig.MainView = this.gvConfig;
            this.dgConfig.Name = "dgConfig";
            this.dgConfig.Size = new System.Drawing.Size(632, 453);
            this.dgConfig.TabIndex = 4;
            this.dgConfig.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvConfig});
            // 
            // gvConfig
            // 
            this.gvConfig.AllowAddRow = true;
            this.gvConfig.AllowDeleteRow = true;
            this.gvConfig.AllowSetEditColumnColor = true;
            this.gvConfig.DisplayZeros = false;
            this.gvConfig.GridControl = this.dgConfig;
            this.gvConfig.Name = "gvConfig";
            this.gvConfig.OptionsView.ColumnAutoWidth = false;
            this.gvConfig.OptionsView.ShowFooter = true;
            this.gvConfig.OptionsView.ShowGroupPanel = false;
            this.gvConfig.ShowDeleteMessage = true;
            this.gvConfig.InitNewRow += new DevExpress.XtraGrid.Views.Grid.InitNewRowEventHandler(this.GvConfig_InitNewRow);
            this.gvConfig.ValidateRow += new DevExpress.XtraGrid.Views.Base.ValidateRowEventHandler(this.GvConfig_ValidateRow);
            this.gvConfig.InvalidRowException += new DevExpress.XtraGrid.Views.Base.InvalidRowExceptionEventHandler(this.GvConfig_InvalidRowException);
            this.gvConfig.ValidatingEditor += new DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventHandler(this.GvConfig_ValidatingEditor);
            // 
            // ChinaBankConfigManagerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(632, 453);
            this.Controls.Add(this.dgConfig);
            this.Name = "ChinaBankConfigManagerForm";
            this.Text = "中国银行支付信息配置";
            this.Controls.SetChildIndex(this.dgConfig, 0);
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuContext)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgConfig)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvConfig)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
