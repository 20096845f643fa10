/*
 * Drives the config form as user U001 through New, Modify, Delete, Save and Cancel, checking the
 * grid, the stored ChinaBankConfig rows and the captured messages. The data file starts with four
 * stored rows and the grid starts with two. An edit made with Type commits only when the current
 * cell moves or a later action runs.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class EditTests : FormDriver
    {
        /// <summary>
        /// Flattens each stored row into its fields joined by "|", so empty trailing fields show as
        /// "|||".
        /// </summary>
        private string[] StoredRows() => Stored("ChinaBankConfig").Rows.Cast<System.Data.DataRow>().Select(r => string.Join("|", r.ItemArray)).ToArray();

        /// <summary>
        /// 新增：在最后一行按 ↓ 键新增行并输入
        /// </summary>
        private void AddRow(string customer, string machine, string termNo)
        {
            // Pressing Down on the last row appends a new row, which becomes the last one; an
            // empty customer or term number is simply not typed, so that cell stays empty.
            Grid.CurrentCell = Grid.Rows[Grid.Rows.Count - 1].Cells[0];
            Key(Keys.Down);
            int row = Grid.Rows.Count - 1;
            if (customer != "") Type(row, "Customer_ID", customer);
            Type(row, "MachineID", machine);
            if (termNo != "") Type(row, "TermNo", termNo);
        }

        [Fact]
        public void NewRowsAreSavedInTheListSpellingAndLogged()
        {
            Open("U001");
            Press("New");
            // "bj002 " is expected back trimmed and upper-cased, and the third, fully blank row is
            // expected not to be stored.
            AddRow("bj002 ", "02", "T9");
            AddRow("BJ001", "03", "T8");
            AddRow("", "", "");
            Press("Save");

            // Skip(4) passes over the seeded rows; grid index 2 is the first added row, which also
            // shows the channel name column that the store lacks.
            Assert.Equal(new[] { "BJ002|02|T9|||", "BJ001|03|T8|||" }, StoredRows().Skip(4));
            Assert.Equal("BJ002|北京西单|02|T9|||", GridRows()[2]);
            Assert.Equal("保存", Stored("OperateLog").Rows[0]["Operation"]);
            Assert.False(Button("Save").Enabled);
            Assert.Empty(Messages);
        }

        /// <summary>
        /// Each case leaves one bad row: no channel, none of the four contact fields, or a pair
        /// that matches the stored BJ001|01 when case is ignored; the store keeps its four rows.
        /// </summary>
        [Theory]
        [InlineData("", "07", "T", "渠道不能为空，请检查！")]
        [InlineData("BJ001", "05", "", "终端号、POS机端口、POS机IP、POS机KEY不能同时为空，请检查！")]
        [InlineData("bj001", "01", "T", "渠道编号+机器号不能重复，请检查！")]
        public void SaveRefusesAnInvalidRow(string customer, string machine, string termNo, string message)
        {
            Open("U001");
            Press("New");
            AddRow(customer, machine, termNo);
            Press("Save");

            Assert.Equal(message, Messages.Last());
            Assert.Equal(4, StoredRows().Length);
            Assert.True(Button("Save").Enabled);
        }

        [Fact]
        public void AnUnknownChannelIsACellErrorThatBlocksSave()
        {
            Open("U001");
            Press("New");
            AddRow("XX", "02", "T");
            Press("Save");

            Assert.Equal("该渠道编号不存在", Grid.Rows[2].Cells[0].ErrorText);
            Assert.Equal(4, StoredRows().Length);
        }

        [Fact]
        public void LeavingARowThatRepeatsAPairKeepsIt()
        {
            Open("U001");
            Press("Modify");
            Type(1, "Customer_ID", "BJ001");
            // Leaving the row that repeats a pair raises one message, and the current cell stays
            // on row 1.
            Grid.CurrentCell = Grid.Rows[0].Cells[0];

            Assert.Equal(new[] { "渠道编号+机器号不能重复！" }, Messages);
            Assert.Equal(1, Grid.CurrentCell.RowIndex);
        }

        [Fact]
        public void ModifiedRowsAreSavedByTheirOriginalKey()
        {
            Open("U001");
            Press("Modify");
            Grid.CurrentCell = Grid.Rows[0].Cells["Abbrev"];
            Assert.False(Grid.BeginEdit(true));
            Type(0, "MachineID", "09");
            Type(0, "TermNo", "T1");
            Press("Save");

            // Stored row 0 changed in place from machine 01 to 09 and the count is still four, so
            // the save updated the row rather than inserting one.
            Assert.Equal("BJ001|09|T1|COM1|127.0.0.1|K1001", StoredRows()[0]);
            Assert.Equal(4, StoredRows().Length);
        }

        [Fact]
        public void DeleteAsksThenTheSaveRemovesTheRow()
        {
            Open("U001");
            Press("Modify");
            Grid.CurrentCell = Grid.Rows[1].Cells[0];
            // The first Delete is refused with No and the second is confirmed with Yes; the
            // removal reaches the file only when Save runs.
            Answers.Enqueue(Reply(DialogResult.No));
            Key(Keys.Delete);
            Assert.Equal(2, Grid.Rows.Count);
            Answers.Enqueue(Reply(DialogResult.Yes));
            Key(Keys.Delete);
            Press("Save");

            Assert.Equal(new[] { "BJ001|01|10000001|COM1|127.0.0.1|K1001", "SH001|01|20000001|COM1|127.0.0.1|K2001", "GZ001|01|30000001|COM1|127.0.0.1|K3001" }, StoredRows());
        }

        [Fact]
        public void CancelDropsUnsavedChanges()
        {
            Open("U001");
            var before = GridRows();
            Press("Modify");
            Type(0, "TermNo", "T1");
            AddRow("BJ002", "02", "T2");
            Press("Cancel");

            Assert.Equal(before, GridRows());
            Assert.True(Button("Modify").Enabled);
            Grid.CurrentCell = Grid.Rows[0].Cells[3];
            Assert.False(Grid.BeginEdit(true));
        }
    }
}
