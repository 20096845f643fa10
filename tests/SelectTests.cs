/*
 * Clears the channel cell, opens the channel picker from the button inside the cell editor,
 * filters the list to "002" and accepts it, then saves the picked channel.
 */
using System.Linq;
using System.Windows.Forms;
using Torvoza.Controls;
using Xunit;

namespace Tests
{
    public class SelectTests : FormDriver
    {
        [Fact]
        public void PickedChannelFillsTheRowAndIsSaved()
        {
            Open("U001");
            Press("Modify");
            Type(0, "Customer_ID", "");
            var listed = 0;
            Answers.Enqueue(f =>
            {
                var list = (DataGridView)f.Controls.Find("grid", true)[0];
                f.Controls.Find("txtFilter", true)[0].Text = "002";
                listed = list.Rows.Count;
                ((SelectForm)f).AcceptButton.PerformClick();
            });
            // Single requires exactly one button in the editor; the click opens the picker, which
            // the queued answer handles.
            Grid.EditingControl.Controls.OfType<Button>().Single().PerformClick();
            Type(0, "MachineID", "02");
            Press("Save");

            Assert.Equal(1, listed);
            Assert.Equal("BJ002|北京西单|02|10000001|COM1|127.0.0.1|K1001", GridRows()[0]);
            Assert.Equal("BJ002|02", string.Join("|", Stored("ChinaBankConfig").Rows[0].ItemArray.Take(2)));
        }
    }
}
