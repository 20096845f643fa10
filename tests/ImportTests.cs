/*
 * Tests the import command by writing a workbook with NPOI and answering its dialogs from the
 * queue. Import queues two answers: the first fills the file dialog's file and sheet fields and
 * accepts it, and the next either reads the error grid into "value:error" lines or closes a
 * message box. A null result means no error grid was shown.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Torvoza.Controls;
using Xunit;

namespace Tests
{
    public class ImportTests : FormDriver
    {
        private static readonly string[] Header = { "渠道编号", "机器号", "终端号", "POS机端口", "POS机IP", "POS机KEY" };

        /// <summary>
        /// 写一个工作表“配置”，空字符串不写单元格
        /// </summary>
        private static string Sheet(string extension, params string[][] rows)
        {
            // .xls gets the binary HSSF format; any other extension gets XSSF.
            IWorkbook workbook = extension == ".xls" ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
            var sheet = workbook.CreateSheet("配置");
            for (int r = 0; r < rows.Length; r++)
                for (int c = 0; c < rows[r].Length; c++)
                    if (rows[r][c] != "") (sheet.GetRow(r) ?? sheet.CreateRow(r)).CreateCell(c).SetCellValue(rows[r][c]);
            var file = Path.ChangeExtension(Path.GetTempFileName(), extension);
            using (var stream = File.Create(file)) workbook.Write(stream);
            return file;
        }

        private string[] Import(string file, string sheet = "配置")
        {
            string[] errors = null;
            Answers.Enqueue(f =>
            {
                f.Controls.Find("txtFileName", true)[0].Text = file;
                f.Controls.Find("cboSheet", true)[0].Text = sheet;
                f.AcceptButton.PerformClick();
            });
            Answers.Enqueue(f =>
            {
                if (!(f is GridViewerForm)) Reply(DialogResult.OK)(f);
                else errors = ((DataGridView)f.Controls[0]).Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + ":" + r.Cells["ErrorInfo"].Value).ToArray();
                f.Close();
            });
            Press("Import");
            // Answers left unused, for example when no second dialog appears, are dropped before a
            // later dialog can take them.
            Answers.Clear();
            return errors;
        }

        [Theory]
        [InlineData(".xlsx")]
        [InlineData(".xls")]
        public void ImportedRowsAreStoredInTheStoredSpellingAndLogged(string extension)
        {
            Open("U001");
            // Captions start in the fifth column in a shuffled order, so the import has to match
            // columns by caption; the last two rows leave some fields absent.
            var file = Sheet(extension,
                new[] { "", "", "", "", "机器号", "POS机KEY", "渠道编号", "终端号", "POS机IP", "POS机端口" },
                new[] { "", "", "", "", "05", "K5", "bj002", "T5", "127.0.0.1", "COM5" },
                new[] { "", "", "", "", "06", "", "BJ001", "T6", "", "" },
                new[] { "", "", "", "", "07", "K7", "BJ002", "", "", "" });

            Assert.Null(Import(file));
            Assert.Equal(new[] { "BJ002|北京西单|05|T5|COM5|127.0.0.1|K5", "BJ001|北京王府井|06|T6|||", "BJ002|北京西单|07||||K7" }, GridRows().Skip(2));
            // Four seeded rows plus three imported rows.
            Assert.Equal(7, Stored("ChinaBankConfig").Rows.Count);
            Assert.Equal("导入", Stored("OperateLog").Rows[0]["Operation"]);
        }

        [Fact]
        public void ImportRejectsBadRowsAndSavesNothing()
        {
            Open("U001");
            var file = Sheet(".xlsx", Header,
                new[] { "", "01", "T" },
                new[] { "BJ001", "08" },
                new[] { "BJ001", "09", "T" },
                new[] { "bj001", "09", "T" },
                new[] { "ZZ9", "01", "T" },
                new[] { "bj002", "01", "T" });

            // Rows 3 and 4 repeat BJ001|09 when case is ignored, and only the second is reported;
            // errors keep the sheet's spelling, and the valid row is not saved either.
            Assert.Equal(new[] { ":渠道编号不能为空", "BJ001:终端号、POS机端口、POS机IP、POS机KEY不能同时为空", "bj001:渠道编号+机器号数据重复", "ZZ9:渠道编号不存在", "bj002:渠道编号+机器号已存在" }, Import(file));
            Assert.Equal(4, Stored("ChinaBankConfig").Rows.Count);
        }

        [Fact]
        public void ImportRefusesAWrongFileSheetOrCaption()
        {
            Open("U001");
            // An empty temp file, a missing sheet name and a header without the last caption each
            // end with one message.
            Import(Path.GetTempFileName());
            Import(Sheet(".xlsx", Header), "其他");
            Import(Sheet(".xlsx", Header.Take(5).ToArray()));

            Assert.Equal(new[] { "文件格式错误，请检查！", "工作表不正确，请检查！", "缺少导入字段：[POS机KEY]！" }, Messages);
        }
    }
}
