/*
 * Runs the whole program through FormHost against a Device from the DeviceStub project. The same
 * WriteThenReadBack steps run twice: once over TCP on loopback and once over a pty pair made by
 * socat. Those steps tick points and type settings, send them with Write, then Read each tab back
 * and compare what the form shows with what was written. A third test checks that a refused Write
 * puts nothing on the wire. It does this by asking the Device directly through Handle.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using DeviceStub;
using SerialCommunication;
using Xunit;

namespace DNPModule.Tests
{
    /// <summary>
    /// The program against the device stand-in, over TCP on loopback and over a socat pty pair.
    /// </summary>
    public class DeviceTests
    {
        /// <summary>
        /// Port 0 lets the system pick a free loopback port. The listener is stopped again so that
        /// Device.ServeTcp can bind the same number.
        /// </summary>
        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The network menu item is clicked first so that btnConnect uses the address and port
        /// boxes instead of the serial port. Only txtPortNet is filled; the address box keeps the
        /// value it already has.
        /// </summary>
        static FormHost OnNetwork(Device device)
        {
            int port = FreePort();
            device.ServeTcp(port);
            var host = new FormHost();
            host.Click("networkToolStripMenuItem");
            host.Do(() => host.Get<TextBox>("txtPortNet").Text = port.ToString());
            host.Click("btnConnect");
            Assert.Equal("Connected", host.Status);
            return host;
        }

        [Fact]
        public void WriteThenReadBackOverTcp()
        {
            using (var host = OnNetwork(new Device()))
                WriteThenReadBack(host);
        }

        [Fact]
        public void WriteThenReadBackOverSerial()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            string app = Path.Combine(dir, "app"), dev = Path.Combine(dir, "dev");
            // socat joins two pseudo-terminals and links them as app and dev in the new directory.
            // The form opens one end and the Device the other, so the bytes each side writes
            // arrive at the other.
            var socat = Process.Start("socat", $"pty,raw,echo=0,link={app} pty,raw,echo=0,link={dev}");
            try
            {
                // The links appear only once socat has set them up, so the test waits for both
                // instead of racing it.
                FormHost.WaitFor(() => File.Exists(app) && File.Exists(dev));
                new Device().ServeSerial(dev);
                using (var host = new FormHost())
                {
                    host.Do(() => host.Get<ComboBox>("cmbPort").Text = app);
                    host.Click("btnConnect");
                    Assert.Equal("Connected", host.Status);
                    WriteThenReadBack(host);
                }
            }
            finally
            {
                // Done in finally so that a failed assertion does not leave socat running or the
                // directory behind.
                socat.Kill();
                socat.WaitForExit();
                Directory.Delete(dir, true);
            }
        }

        static void WriteThenReadBack(FormHost host)
        {
            // Column 0 ticks a row and column 4 sets class 2, so the third binary input gets class
            // 2 and index 1. The second demand row gets class 3 (column 5) and index 1.
            host.ClickCell("dgvBInputs", 0, 2);
            host.ClickCell("dgvBInputs", 4, 2);
            host.ClickCell("dgvADem", 0, 1);
            host.ClickCell("dgvADem", 5, 1);
            host.Do(() =>
            {
                host.Get<TextBox>("txtAIDBC1").Text = "9";
                host.Get<TextBox>("txtME2").Text = "4";
                host.Get<TextBox>("txtND3").Text = "7";
            });

            // Write sends each data type and then the settings. Exactly one message box, the
            // completion notice, must appear, and Write must be enabled again afterwards.
            host.Click("btnWrite");
            FormHost.WaitFor(() => host.Status == "Finished sending data");
            Assert.Equal(new[] { "Write Complete" }, host.Messages);
            Assert.True(host.Read(() => host.Get<Button>("btnWrite").Enabled));

            // The lists are taken once. The same objects are what later reads update, so waiting
            // on them observes the replies.
            var inputs = FormHost.RefList(host.Get<DataGridView>("dgvBInputs"));
            var demand = FormHost.RefList(host.Get<DataGridView>("dgvADem"));
            host.Do(() =>
            {
                // Main tab 2 with analog tab 1 shows the demand grid, so Read asks for analog
                // inputs. The Device answers with what was written for that type, followed by the
                // stored settings.
                host.Get<TabControl>("tbInputsMain").SelectedIndex = 2;
                host.Get<TabControl>("tbAnalog").SelectedIndex = 1;
            });
            host.Click("btnRead");
            FormHost.WaitFor(() => demand[1].Selected);
            // Only the demand row ticked before Write comes back, with class 3 and index 1.
            // Reading the analog tab leaves the binary inputs unticked.
            Assert.Equal(new[] { false, true, false }, demand.Select(p => p.Selected));
            Assert.Equal(new[] { 3, 1 }, new int[] { demand[1].ClassType, demand[1].Index });
            Assert.DoesNotContain(inputs, p => p.Selected);

            host.Do(() => host.Get<TabControl>("tbInputsMain").SelectedIndex = 0);
            host.Click("btnRead");
            FormHost.WaitFor(() => inputs[2].Selected);
            Assert.Equal(new[] { false, false, true }, inputs.Select(p => p.Selected));
            Assert.Equal(new[] { 2, 1 }, new int[] { inputs[2].ClassType, inputs[2].Index });

            // Tab 5 shows no grid. After its Read, the six boxes hold the three typed values and
            // 2, 0, 0 for the boxes left alone.
            host.Do(() => host.Get<TabControl>("tbInputsMain").SelectedIndex = 5);
            host.Click("btnRead");
            FormHost.WaitFor(() => host.Read(() => host.Get<TextBox>("txtND3").Text) == "7");
            var boxes = new[] { "txtAIDBC1", "txtAIDBC2", "txtME1", "txtME2", "txtND1", "txtND3" };
            Assert.Equal(new[] { "9", "2", "0", "4", "0", "7" }, host.Read(() => boxes.Select(b => host.Get<TextBox>(b).Text).ToArray()));

            // A second click on btnConnect disconnects and turns Write off.
            host.Click("btnConnect");
            Assert.Equal("Disconnected", host.Status);
            Assert.False(host.Read(() => host.Get<Button>("btnWrite").Enabled));
        }

        [Fact]
        public void WriteRefusesDuplicateOrTooLargeIndexesAndSendsNothing()
        {
            // Kept so that the test can ask it directly what it stored.
            var device = new Device();
            using (var host = OnNetwork(device))
            {
                var grid = host.Get<DataGridView>("dgvBInputs");
                // Rows 0 and 1 are ticked and get indexes 1 and 2. Setting row 1's index cell to 1
                // duplicates row 0, and 3 exceeds the two selected points, so each Write is
                // refused with its own message.
                host.ClickCell("dgvBInputs", 0, 0);
                host.ClickCell("dgvBInputs", 0, 1);

                host.Do(() => grid.Rows[1].Cells[2].Value = (byte)1);
                host.Click("btnWrite");
                host.Do(() => grid.Rows[1].Cells[2].Value = (byte)3);
                host.Click("btnWrite");

                Assert.Equal(new[] { "Binary Inputs Index values must be unique", "Binary Inputs Index value must be less than or equal to the number of selected points" }, host.Messages);
                Assert.Equal("Connected", host.Status);
                // A read request for binary inputs is fed straight to Handle. A single reply means
                // no settings frame arrived either, and zero entries at offset 4 means no binary
                // input was written.
                var read = new BindingList<DNPData> { new DNPData { DNPType = DATATYPE.BINARY_INPUTS } }.CreatePacket(COMMANDTYPE.READ);
                var reply = Assert.Single(device.Handle(read));
                Assert.Equal(0, reply[4]);
            }
        }
    }
}
