/*
 * Checks the form on its own, with no connection. The tests cover the grids filled at start, how
 * ticking rows hands out indexes and classes, and the input rules of the index cell and settings
 * boxes. They also cover dragging a row, which grid Read uses for each tab, Save, Clear and Load,
 * help, closing, and failed connects. Each test starts a fresh FormHost, and most also check the
 * message boxes it recorded.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SerialCommunication;
using Xunit;

namespace DNPModule.Tests
{
    public class FormTests
    {
        /// <summary>
        /// The Index of each point of a grid, in row order.
        /// </summary>
        static byte[] Indexes(FormHost host, string grid) => FormHost.RefList(host.Get<DataGridView>(grid)).Select(p => p.Index).ToArray();

        [Fact]
        public void StartFillsEveryGridFromMasterCsv()
        {
            using (var host = new FormHost())
            {
                var grids = host.Grids;
                // Eleven grids with three rows each, and no message box shown while loading.
                Assert.Equal(11, grids.Count);
                Assert.All(grids, grid => Assert.Equal(3, host.Read(() => grid.Rows.Count)));
                Assert.Equal("Voltage A-N", FormHost.RefList(host.Get<DataGridView>("dgvAMet"))[0].Description);
                Assert.Empty(host.Messages);
            }
        }

        [Fact]
        public void SelectGivesTheNextFreeIndexAndUntickingGivesZero()
        {
            using (var host = new FormHost())
            {
                // Row 1 gets 1 and row 0 gets 2. Row 1 is then unticked back to 0, and row 2 gets
                // 3, so the freed 1 is not handed out again.
                host.ClickCell("dgvBInputs", 0, 1);
                host.ClickCell("dgvBInputs", 0, 0);
                host.ClickCell("dgvBInputs", 0, 1);
                host.ClickCell("dgvBInputs", 0, 2);
                Assert.Equal(new byte[] { 2, 0, 3 }, Indexes(host, "dgvBInputs"));

                // each of the other grids has its own index space
                host.ClickCell("dgvAOutputs", 0, 2);
                // Row 2 gets 1 even though the binary inputs already reach 3.
                Assert.Equal(new byte[] { 0, 0, 1 }, Indexes(host, "dgvAOutputs"));

                // the seven analog input grids share one
                host.ClickCell("dgvAMet", 0, 0);
                // dgvAMet row 0 gets 1 and dgvADem row 1 gets 2. Unticking the dgvAMet row does
                // not free 1 for dgvAMisc row 2, which gets 3.
                host.ClickCell("dgvADem", 0, 1);
                host.ClickCell("dgvAMet", 0, 0);
                host.ClickCell("dgvAMisc", 0, 2);
                Assert.Equal(new byte[] { 0, 0, 0 }, Indexes(host, "dgvAMet"));
                Assert.Equal(new byte[] { 0, 2, 0 }, Indexes(host, "dgvADem"));
                Assert.Equal(new byte[] { 0, 0, 3 }, Indexes(host, "dgvAMisc"));
                Assert.Empty(host.Messages);
            }
        }

        [Fact]
        public void ClassTicksOnlyOnASelectedRowOneAtATime()
        {
            using (var host = new FormHost())
            {
                // Columns 3 to 5 are the class ticks. On an unticked row, a click on column 3
                // changes nothing.
                var point = FormHost.RefList(host.Get<DataGridView>("dgvBOutputs"))[0];
                host.ClickCell("dgvBOutputs", 3, 0);
                Assert.Equal(0, point.ClassType);

                host.ClickCell("dgvBOutputs", 0, 0);
                host.ClickCell("dgvBOutputs", 3, 0);
                // Ticking class 3 after class 1 clears class 1, so ClassType ends at 3.
                host.ClickCell("dgvBOutputs", 5, 0);
                Assert.Equal(3, point.ClassType);
                Assert.False(point.Class1);

                // Unticking the row also resets its class to 0.
                host.ClickCell("dgvBOutputs", 0, 0);
                Assert.Equal(0, point.ClassType);
            }
        }

        [Fact]
        public void IndexCellTakesDigitsUpTo255()
        {
            using (var host = new FormHost())
            {
                var grid = host.Get<DataGridView>("dgvBInputs");
                // Each flag starts at the value that would fail its assertion. So the asserts can
                // pass only if the UI-thread block ran to the end.
                bool letterHandled = false, digitHandled = true, tooLargeCancelled = false, largestCancelled = true;
                host.Do(() =>
                {
                    grid.CurrentCell = grid.Rows[0].Cells[2];
                    grid.BeginEdit(true);
                    var box = (TextBox)grid.EditingControl;
                    var letter = new KeyPressEventArgs('a');
                    var digit = new KeyPressEventArgs('7');
                    // A letter is marked handled, so it never reaches the cell; a digit is let
                    // through.
                    FormHost.Invoke(box, "OnKeyPress", letter);
                    FormHost.Invoke(box, "OnKeyPress", digit);
                    letterHandled = letter.Handled;
                    digitHandled = digit.Handled;
                    // 256 is refused with one message, and 255, the largest byte, is accepted.
                    tooLargeCancelled = Validate(box, "256");
                    largestCancelled = Validate(box, "255");
                });
                Assert.True(letterHandled);
                Assert.False(digitHandled);
                Assert.True(tooLargeCancelled);
                Assert.False(largestCancelled);
                Assert.Equal(new[] { "Value must be between 0 and 255" }, host.Messages);
            }
        }

        /// <summary>
        /// Returns true when the box refuses the text, the way its content is checked as focus
        /// leaves it.
        /// </summary>
        static bool Validate(TextBox box, string text)
        {
            box.Text = text;
            var e = new CancelEventArgs();
            FormHost.Invoke(box, "OnValidating", e);
            return e.Cancel;
        }

        [Fact]
        public void DraggedRowMovesAndThePacketFollows()
        {
            using (var host = new FormHost())
            {
                var grid = host.Get<DataGridView>("dgvBInputs");
                host.Do(() => grid.CurrentCell = grid.Rows[2].Cells[1]);
                // OnMouseMove drags the one selected row
                Assert.Equal(1, host.Read(() => grid.SelectedRows.Count));

                // rowIndexFromMouseDown is what a mouse press would set. Dropping at a screen
                // point just inside the first row's description cell moves row 2 to the top.
                host.Do(() =>
                {
                    grid.GetType().GetField("rowIndexFromMouseDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                        .SetValue(grid, grid.SelectedRows[0].Index);
                    var drop = grid.PointToScreen(grid.GetCellDisplayRectangle(1, 0, false).Location);
                    FormHost.Invoke(grid, "OnDragDrop", new DragEventArgs(null, 0, drop.X + 5, drop.Y + 5, DragDropEffects.Move, DragDropEffects.Move));
                });
                // Ticking in display order gives the moved row index 1, and the others 2 and 3.
                foreach (var row in new[] { 0, 1, 2 })
                    host.ClickCell("dgvBInputs", 0, row);

                // Entries start at offset 5, four bytes each, so offsets 6, 10 and 14 hold the
                // second byte of each. They read 2, 0, 1, the rows' points in their new order, and
                // the first row now reads Input 2.
                var packet = FormHost.RefList(grid).CreatePacket(COMMANDTYPE.WRITE);
                Assert.Equal(new byte[] { 2, 0, 1 }, new[] { packet[6], packet[10], packet[14] });
                Assert.Equal("Input 2", host.Read(() => grid.Rows[0].Cells[1].Value));
            }
        }

        [Fact]
        public void ShownTabChoosesTheGridThatReadAsksFor()
        {
            using (var host = new FormHost())
            {
                var main = host.Get<TabControl>("tbInputsMain");
                var analog = host.Get<TabControl>("tbAnalog");
                host.Do(() =>
                {
                    // Covers every main tab, and on main tab 2 every analog tab. The grid Read
                    // would use must sit on the shown page, and tab 5 has none. These asserts run
                    // on the UI thread and reach the test through Do.
                    for (int i = 0; i < main.TabCount; i++)
                    {
                        main.SelectedIndex = i;
                        for (int j = 0; j < (i == 2 ? analog.TabCount : 1); j++)
                        {
                            if (i == 2)
                                analog.SelectedIndex = j;
                            var shown = i == 2 ? analog.SelectedTab : main.SelectedTab;
                            var grid = host.Get<Control>("selectedDNPGrd");
                            Assert.Equal(i == 5 ? null : shown, grid?.Parent);
                        }
                    }
                });
            }
        }

        [Fact]
        public void UnsolicitedBoxesRefuseEmptyOrLargerThan255()
        {
            using (var host = new FormHost())
            {
                // An empty box and 256 are both refused, each with the range message, while 255
                // passes.
                var box = host.Get<TextBox>("txtME2");
                Assert.True(host.Read(() => Validate(box, "")));
                Assert.True(host.Read(() => Validate(box, "256")));
                Assert.False(host.Read(() => Validate(box, "255")));
                Assert.Equal(2, host.Messages.Count(m => m == "Value must be between 0 and 255"));
            }
        }

        [Fact]
        public void SaveClearAndLoadGiveBackTheSetUp()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            try
            {
                using (var host = new FormHost())
                {
                    // Binary input row 1 gets class 2 and index 1, and counter row 2 gets class 3
                    // and index 1, since the two grids number separately.
                    host.ClickCell("dgvBInputs", 0, 1);
                    host.ClickCell("dgvBInputs", 4, 1);
                    host.ClickCell("dgvACntr", 0, 2);
                    host.ClickCell("dgvACntr", 5, 2);
                    host.FileName = file;
                    // Answer types the file name into the save dialog and accepts it.
                    host.Click("TSBSave");

                    var lines = File.ReadAllLines(file);
                    Assert.Equal(33, lines.Length);
                    Assert.Equal("1,Binary Inputs,Input 1,1,1,2,True,1", lines[1]);

                    host.Click("TSBClear");
                    // Clear leaves no point selected and every index at zero.
                    Assert.All(host.Grids.SelectMany(FormHost.RefList), p => Assert.False(p.Selected || p.Index != 0));

                    host.FileName = file;
                    host.Click("TSBLoad");
                    Assert.Equal("Data loaded", host.Status);
                    var selected = host.Grids.SelectMany(FormHost.RefList).Where(p => p.Selected).Select(p => p.Description + p.ClassType + p.Index);
                    // Load ticks only the two saved rows. Each is shown as description, class and
                    // index run together.
                    Assert.Equal(new[] { "Input 121", "Reset Counter31" }, selected);

                    host.Click("TSBClear");
                    // A single line with x where a number belongs. The status reads Data cleared,
                    // and exactly one message box was shown in the whole test.
                    File.WriteAllText(file, "1,Binary Inputs,Input 1,x,1,2,True,1");
                    host.FileName = file;
                    host.Click("TSBLoad");
                    Assert.Equal("Data cleared", host.Status);
                    Assert.Single(host.Messages);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ViewHelpTellsHowTheFormIsUsed()
        {
            using (var host = new FormHost())
            {
                // The help text comes up in a message box, so Answer records and closes it.
                host.Click("howToToolStripMenuItem");
                var help = Assert.Single(host.Messages);
                Assert.Contains("Connect", help);
                Assert.Contains("Write", help);
                Assert.Contains("Read", help);
            }
        }

        [Fact]
        public void CloseEndsTheProgram()
        {
            using (var host = new FormHost())
            {
                // Closing through the tool strip ends Main, so Dispose later finds the thread
                // gone.
                host.Click("TSBClose");
                Assert.True(host.Closed);
                Assert.Empty(host.Messages);
            }
        }

        [Fact]
        public void ConnectFailuresLeaveWriteAndReadOff()
        {
            using (var host = new FormHost())
            {
                // A serial port that does not exist leaves the form disconnected, with no message
                // box shown.
                host.Do(() => host.Get<ComboBox>("cmbPort").Text = "/dev/no-such-port");
                host.Click("btnConnect");
                Assert.Equal("Disconnected", host.Status);

                host.Click("networkToolStripMenuItem");
                // A malformed address gives one message and the failed status. An empty port
                // afterwards gives the same status.
                host.Do(() => host.Get<TextBox>("txtIPAddress").Text = "not.an.address");
                host.Click("btnConnect");
                Assert.Equal("Connection failed", host.Status);
                Assert.Equal(new[] { "Invalid IPAddress." }, host.Messages);

                host.Do(() => host.Get<TextBox>("txtIPAddress").Text = "127.0.0.1");
                host.Do(() => host.Get<TextBox>("txtPortNet").Text = "");
                host.Click("btnConnect");
                Assert.Equal("Connection failed", host.Status);
                // After all three failures, neither Write nor Read is enabled.
                Assert.False(host.Read(() => host.Get<Button>("btnWrite").Enabled || host.Get<Button>("btnRead").Enabled));
            }
        }
    }
}
