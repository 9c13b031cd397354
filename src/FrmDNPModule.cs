/*
 * Windows Forms screen for choosing which DNP points a device reports, with their class and
 * response index, and sending that set-up over a serial port or a TCP connection. On load it reads
 * Master.csv into DNPData records, and bindGrids hands each data grid its share through
 * UpdateDGViews, registering the grid in dgvwList; later loads only update records the grids
 * already hold. Write validates indexes, then a worker thread builds one packet per registered
 * grid, plus one from the Unsolicited Responses boxes, and sends them in order. Read sends a read
 * packet for the grid on the shown tab, and ReadData merges a reply back into the grids' records.
 * isNetwork, set from the menu, picks the connection for every send.
 */
using System;
using System.ComponentModel;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.IO.Ports;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Net;

namespace SerialCommunication
{
    /// <summary>
    /// The grids' RefList records are the shared state. ReadData, UpdateDGViews and clearAll change
    /// those records in place and then call Refresh. writeData, validateGridView and TSBSave read
    /// them. selectedDNPGrd follows the shown tab and decides what Read asks for.
    /// </summary>
    public class FrmDNPModule : Form
    {
        /// <summary>
        /// Signatures for the three UI callbacks. Instances are built in the constructor, so code
        /// on another thread can pass one to Control.Invoke together with its single argument.
        /// </summary>
        public delegate void updateRead(DNP_MSG_TYPE msg);
        public delegate void updateStatus(String msg);
        public delegate void writeComplete(int result);

        // defines the current gridview control that is selected.
        // this is used to send read/write instructions for a particular
        // data type - i.e. binary inputs, binary outputs, etc.
        DNPDGView selectedDNPGrd;

        // defines the serial connection for serial communication
        SerialCommUtil serUtil;

        // defines the network connection for network communcation
        NetworkCommUtil netUtil;

        //defines the current selected class level for reading data
        public int selClsType = 1;

        // defines an array list of data grid views that have been
        // created for the main form
        List<DNPDGView> dgvwList = new List<DNPDGView>();

        // define UI changers. these defines delegates used to change
        // the user interface from a separate thread.
        public updateRead updateReadChanger;
        /// <summary>
        /// writeData passes this to Invoke, so status text is set on the UI thread while packets go
        /// out from the worker thread.
        /// </summary>
        public updateStatus updateStatusChanger;
        /// <summary>
        /// Bound to writeCompleted, which only shows a message box and does not read the result
        /// argument.
        /// </summary>
        public writeComplete writeCompleteChanger;

        private IContainer components = null;

        /// <summary>
        /// The order in which InitializeComponent adds pages to this control fixes the
        /// SelectedIndex values tbInputs_SelectedIndexChanged switches on. Index 5 is the
        /// Unsolicited Responses page.
        /// </summary>
        private TabControl tbInputsMain;
        private TabPage tabBOutput;
        private TableLayoutPanel tableLayoutPanel1;
        private TabPage tabAOutputs;
        private TabPage tabCounters;
        private TabPage tabUnslctd;
        private Panel PnlMain;
        private ComboBox cmbPort;
        private Label label1;
        private ComboBox cmbBaud;
        private Label label2;
        private ComboBox cmbParitty;
        private Label label3;
        private Button btnWrite;
        private TabPage tbBInput;
        private TabPage tabAInputs;
        private DNPDGView dgvBInputs;
        private DNPDGView dgvBOutputs;
        private DNPDGView dgvAOutputs;
        private DNPDGView dgvCounters;
        /// <summary>
        /// Its seven pages, added in InitializeComponent from Meter to Miscellaneous, map to
        /// SelectedIndex 0 to 6 in SelectAnalogDNPGrid.
        /// </summary>
        private TabControl tbAnalog;
        private TabPage tabMeter;
        private DNPDGView dgvAMet;
        private TabPage tabDemand;
        private DNPDGView dgvADem;
        private TabPage tabHarmonics;
        private DNPDGView dgvAHrm;
        private TabPage tabEnergy;
        private DNPDGView dgvAEnrg;
        private TabPage tabACntrs;
        private DNPDGView dgvACntr;
        private TabPage tabStat;
        private DNPDGView dgvAStat;
        private TabPage tabMisc;
        private DNPDGView dgvAMisc;
        private Button btnRead;
        /// <summary>
        /// The nine txtAIDBC, txtME and txtND boxes sit on the Unsolicited Responses tab. By their
        /// positions in InitializeComponent, the txtAIDBC row is labelled Analog Input Dead Band,
        /// the txtME row Minimum Events and the txtND row Notification Delay. Suffixes 1, 2 and 3
        /// fall under the Class 1, 2 and 3 headings.
        /// </summary>
        private TextBox txtND3;
        private TextBox txtME3;
        private TextBox txtAIDBC3;
        private TextBox txtND2;
        private Label label7;
        private TextBox txtME2;
        private TextBox txtAIDBC2;
        private TextBox txtND1;
        private Label label6;
        private TextBox txtME1;
        private Label label9;
        private TextBox txtAIDBC1;
        private Label label8;
        private Label label5;
        private Label label4;
        private StatusStrip ssStatus;
        private ToolStripStatusLabel stLabel;
        private Button btnConnect;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem TSBClose;
        private ToolStripMenuItem dataToolStripMenuItem;
        private ToolStripMenuItem TSBSave;
        private ToolStripMenuItem TSBLoad;
        private ToolStripMenuItem TSBClear;
        private DataGridViewCheckBoxColumn colSlct;
        private DataGridViewTextBoxColumn colDesc;
        private DataGridViewTextBoxColumn colIndex;
        private DataGridViewCheckBoxColumn colCls1;
        private DataGridViewCheckBoxColumn colCls2;
        private DataGridViewCheckBoxColumn colCls3;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn colIndexBin;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn2;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn3;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn4;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn5;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn colIndexMeter;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn6;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn7;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn8;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn17;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
        private DataGridViewTextBoxColumn colIndexDemand;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn18;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn19;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn20;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn21;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
        private DataGridViewTextBoxColumn colIndexHarm;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn22;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn23;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn24;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn25;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn7;
        private DataGridViewTextBoxColumn colIndexEnergy;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn26;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn27;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn28;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn29;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn8;
        private DataGridViewTextBoxColumn colIndexanalCounters;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn30;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn31;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn32;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn33;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn9;
        private DataGridViewTextBoxColumn colIndexStatus;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn34;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn35;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn36;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn37;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn10;
        private DataGridViewTextBoxColumn colIndexMisc;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn38;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn39;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn40;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn13;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private DataGridViewTextBoxColumn colIndexCounters;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn14;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn15;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn16;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn9;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private DataGridViewTextBoxColumn colIndexAnOut;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn10;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn11;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn12;
        private ToolStripMenuItem connectionTypeToolStripMenuItem;
        private ToolStripMenuItem serialToolStripMenuItem;
        private ToolStripMenuItem networkToolStripMenuItem;
        /// <summary>
        /// An item size of 0 by 1, with fixed size mode and button appearance, shrinks the tab
        /// headers out of sight. The Connection Type menu items then switch between the serial and
        /// network pages.
        /// </summary>
        private TabControl TCMain;
        private TabPage tpSerial;
        private TabPage tpNetwork;
        private TextBox txtPortNet;
        private Label LblPort;
        private Label lblIPAddress;
        private TextBox txtIPAddress;
        private ToolStripStatusLabel tsLabelVersion;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem howToToolStripMenuItem;

        /// <summary>
        /// The delegates wrap SetStatus, ReadData and writeCompleted so they can be marshalled with
        /// Invoke. serUtil and netUtil are not created here but in Form1_Load.
        /// </summary>
        public FrmDNPModule()
        {
            InitializeComponent();
            updateStatusChanger = new updateStatus(SetStatus);
            updateReadChanger = new updateRead(ReadData);
            writeCompleteChanger = new writeComplete(writeCompleted);
        }

        /// <summary>
        /// Runs when the form loads, after the constructor. It creates both communication helpers,
        /// fills the parity box from the Parity enum names (ordered by value, so None is first and
        /// is preselected) and the port box, then loads the default point list.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            try
            {
                // initialize the serial communication.
                serUtil = new SerialCommUtil(this);

                // initialize the network communication.
                netUtil = new NetworkCommUtil(this);

                // get the possible parity values from the serial port class,
                cmbParitty.Items.AddRange(Enum.GetNames(typeof(Parity)));

                // set the parity combo box to the first available value, 
                // typically 'none'
                cmbParitty.Text = (string)cmbParitty.Items[0];

                // get the possible com port names
                try
                {
                    // Any exception from listing or adding port names is swallowed, so the CSV
                    // load below still runs and the port box is left empty.
                    cmbPort.Items.AddRange(SerialPort.GetPortNames());

                    // show the first available com port in the collection
                    if (cmbPort.Items.Count > 0)
                        cmbPort.Text = (string)cmbPort.Items[0];
                }
                catch  { }

                // Master.csv is opened relative to the current working directory. If it is missing
                // or a line fails to parse, the outer catch shows the message. No grid is then
                // registered in dgvwList and selectedDNPGrd stays null, so Read falls back to
                // dgvBInputs.
                LoadDataFromCSV("Master.csv");

                // set the current selected grid view to the binary inputs
                selectedDNPGrd = dgvBInputs;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Routes each record to exactly one grid by DNPType, and for analog inputs also by how
        /// Category starts. An analog record whose Category begins with none of the seven prefixes,
        /// or a record of any other DNPType, lands in no grid, so it is never saved or sent. An
        /// exception stops the remaining grids from being bound and is shown in a message box.
        /// </summary>
        private void bindGrids(List<DNPData> dataList)
        {
            try
            {
                // because the object is a reference it will be updated on a refresh with the correct index
                UpdateDGViews(dgvBInputs, x => x.DNPType == DATATYPE.BINARY_INPUTS, dataList);
                UpdateDGViews(dgvBOutputs, x => x.DNPType == DATATYPE.BINARY_OUTPUTS, dataList);

                // StartsWith here is case-sensitive and culture-aware, so a Category of "meter"
                // does not match "Meter". "Counters" does match the "Counter" prefix below.
                UpdateDGViews(dgvAMet, x => x.DNPType == DATATYPE.ANALOG_INPUTS && x.Category.StartsWith("Meter"), dataList);
                UpdateDGViews(dgvADem, x => x.DNPType == DATATYPE.ANALOG_INPUTS && x.Category.StartsWith("Demand"), dataList);
                UpdateDGViews(dgvAHrm, x => x.DNPType == DATATYPE.ANALOG_INPUTS && x.Category.StartsWith("Harmonics"), dataList);
                UpdateDGViews(dgvAMisc, x => x.DNPType == DATATYPE.ANALOG_INPUTS && x.Category.StartsWith("Misc"), dataList);
                UpdateDGViews(dgvAStat, x => x.DNPType == DATATYPE.ANALOG_INPUTS && x.Category.StartsWith("Status"), dataList);
                UpdateDGViews(dgvAEnrg, x => x.DNPType == DATATYPE.ANALOG_INPUTS && x.Category.StartsWith("Energy"), dataList);
                UpdateDGViews(dgvACntr, x => x.DNPType == DATATYPE.ANALOG_INPUTS && x.Category.StartsWith("Counter"), dataList);

                UpdateDGViews(dgvAOutputs, x => x.DNPType == DATATYPE.ANALOG_OUTPUTS, dataList);
                UpdateDGViews(dgvCounters, x => x.DNPType == DATATYPE.COUNTER_INPUTS, dataList);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Each line is type, category, description, point type, point number, class, selected,
        /// index, the order TSBSave writes. Missing or unparsable type, class and index fields
        /// become 0. Point type and point number go through byte.Parse, so a non-number or a value
        /// above 255 throws and ends the load; exceptions propagate to the caller once the file is
        /// closed.
        /// </summary>
        private void LoadDataFromCSV(String fileName)
        {
            // load  the data from the file in and create a DNPData list
            StreamReader reader = new StreamReader(fileName);

            List<DNPData> dataList = new List<DNPData>();

            try
            {
                // only load what is initially necessary
                while (!reader.EndOfStream)
                {
                    String data = reader.ReadLine();
                    // A blank line splits into one empty field, so it still adds a record with
                    // DNPType 0 and default values for everything else.
                    String[] dataPoints = data.Split(',');

                    DNPData dnp = new DNPData();

                    int pos = 0;

                    // DNP Data Type
                    if (dataPoints.Length > 0) { int.TryParse(dataPoints[0],out pos); }
                    // Convert.ToByte throws OverflowException for a number outside 0 to 255, for
                    // example a type field of 300. That ends the load just as the byte.Parse
                    // fields do.
                    dnp.DNPType = (DATATYPE)Convert.ToByte(pos);

                    // Category
                    if (dataPoints.Length > 1) {
                        dnp.Category = dataPoints[1];
                    }

                    // Description
                    if (dataPoints.Length > 2) {
                        dnp.Description = dataPoints[2];
                    }
                    // PointType
                    if (dataPoints.Length > 3) {
                        dnp.PointType = byte.Parse(dataPoints[3]);
                    }
                    // PointNo
                    if (dataPoints.Length > 4) {
                        dnp.PointNo = byte.Parse(dataPoints[4]);
                    } 

                    pos = 0;
                    // Class Type
                    if (dataPoints.Length > 5) { int.TryParse(dataPoints[5],out pos); }
                    // A nonzero class marks the point selected on its own. A six-field line such
                    // as "1,Meter,Volts,30,5,2" therefore loads as selected with ClassType 2. A
                    // seventh field, when present, overrides this.
                    if (pos != 0) dnp.Selected = true;
                    dnp.ClassType = Convert.ToByte(pos);

                    // Selected Values
                    if (dataPoints.Length > 6) {
                        // bool.Parse accepts True or False in any letter case, which matches what
                        // TSBSave writes. Any other text throws and ends the load.
                        dnp.Selected = bool.Parse(dataPoints[6]);
                    } 
                    pos = 0;
                    // Response Index
                    if (dataPoints.Length > 7) { int.TryParse(dataPoints[7],out pos); }
                    // Index gets the same 0 default and the same 0 to 255 range as the class
                    // field.
                    dnp.Index = Convert.ToByte(pos);
                    dataList.Add(dnp);
                }
            }
            finally
            {
                // Because this runs on the way out of a throwing line as well, bindGrids is
                // skipped after a failure, and the grids keep the values they had before the load.
                reader.Close();
                reader.Dispose();
                reader = null;
            }

            // bind grid views with the updated collection

            bindGrids(dataList);
        }

        /// <summary>
        /// Each data item is matched against every registered grid by PointNo, PointType and the
        /// message's DNP_DATA_TYPE. A match takes the item's Index and ClassType and becomes
        /// selected, and only grids with at least one match are refreshed. Items with no matching
        /// record change nothing in the grids. The method touches controls, so it has to run on the
        /// UI thread, which updateReadChanger makes possible through Invoke.
        /// </summary>
        public void ReadData(DNP_MSG_TYPE msg)
        {
            try
            {
                // iterate through the data items in the collection
                for (int i = 0; i < msg.data.Count(); i++)
                {
                    // for each grid view that has been created
                    foreach (DNPDGView dgview in dgvwList)
                    {
                        bool refreshView = false;

                        // iterate through the refernce data list for the particular grid views
                        // to see if any of these items exist in the grid list
                        // looks in all the generated gridview references to ensure
                        // that the data is updated even from device read i.e not trough gui
                        foreach (DNPData dnpData in dgview.RefList)
                        {
                            // if a record with a matching point type and number is found,
                            // then update the selected, classtype and index values
                            if (dnpData.PointNo == msg.data[i].Point_No && dnpData.PointType == msg.data[i].Point_Type
                                && dnpData.DNPType == msg.DNP_DATA_TYPE)
                            {
                                dnpData.Index = msg.data[i].Index;
                                dnpData.ClassType = msg.data[i].ClassType;
                                dnpData.Selected = true;
                                refreshView = true;
                            }
                        }
                        // if a record for this data point has been found
                        // refresh the gridview to show the new values retrieved
                        if (refreshView)
                        {
                            dgview.Refresh();
                        }
                    }

                    // update any output settings that have been read from the pxm
                    if (msg.DNP_DATA_TYPE == DATATYPE.DNPdeadband)
                    {
                        // asynchronous binary input
                        if (msg.data[i].Point_Type == 1)
                        {
                            // For a dead-band message, Point_Type 1, 2 and 3 pick the Class 1, 2
                            // and 3 column of the Unsolicited Responses tab. Point_No goes to the
                            // dead band box, ClassType to minimum events, and Index to
                            // notification delay. Other Point_Type values are ignored.
                            txtAIDBC1.Text = Convert.ToString(msg.data[i].Point_No);
                            txtME1.Text = Convert.ToString(msg.data[i].ClassType);
                            txtND1.Text = Convert.ToString(msg.data[i].Index);
                        }
                        // asynchronous analog input
                        if (msg.data[i].Point_Type == 2)
                        {
                            txtAIDBC2.Text = Convert.ToString(msg.data[i].Point_No);
                            txtME2.Text = Convert.ToString(msg.data[i].ClassType);
                            txtND2.Text = Convert.ToString(msg.data[i].Index);
                        }
                        // analog input change event
                        if (msg.data[i].Point_Type == 3)
                        {
                            txtAIDBC3.Text = Convert.ToString(msg.data[i].Point_No);
                            txtME3.Text = Convert.ToString(msg.data[i].ClassType);
                            txtND3.Text = Convert.ToString(msg.data[i].Index);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception on one item stops the rest of the message from being applied, and
                // items already merged stay merged.
                MessageBox.Show("Error reading data: " + ex.Message);
            }
        }

        /// <summary>
        /// This is also where the Write button comes back on: any status containing "Finished
        /// sending data", which writeData posts at its end, re-enables it. It sets control
        /// properties, so callers off the UI thread reach it through Invoke, as writeData does.
        /// </summary>
        private void SetStatus(String status)
        {
            try
            {
                if (status.Contains("Finished sending data"))
                {
                    btnWrite.Enabled = true;
                }
                stLabel.Text = status;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error setting status " + ex.ToString());
            }
        }

        /// <summary>
        /// Nothing is sent unless validateGridIndexes passes. The button then stays disabled until
        /// SetStatus sees the finishing text, so a second click cannot start another writer thread
        /// during a send.
        /// </summary>
        private void btnWrite_Click(object sender, EventArgs e)
        {
            if (validateGridIndexes())
            {
                btnWrite.Enabled = false;
                SetStatus("Writing data");

                // create a thread for writing all packets
                Thread thread = new Thread(writeData);
                // A new Thread is a foreground thread by default, so it keeps the process alive
                // until its send loop ends.
                thread.Start();
            }
        }

        /// <summary>
        /// Binary inputs, binary outputs, analog outputs and counters each have their own index
        /// space. The seven analog input grids share one, matching the scan in
        /// dgvAnalogInputs_CellValueChanged. Checking stops at the first failing group.
        /// </summary>
        private bool validateGridIndexes()
        {
            if (!validateGridView(new List<DNPDGView> { dgvBInputs }))
            {
                return false;
            }
            else if (!validateGridView(new List<DNPDGView> { dgvBOutputs }))
            {
                return false;
            }
            else if (!validateGridView(new List<DNPDGView> { dgvAOutputs }))
            {
                return false;
            }
            else if (!validateGridView(new List<DNPDGView> { dgvCounters }))
            {
                return false;
            }
            else if (!validateGridView(new List<DNPDGView> { dgvAMet, dgvADem, dgvAHrm, dgvAMisc, dgvAStat, dgvAEnrg, dgvACntr }))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The selected points across all the given grids are counted first, because that total is
        /// the upper bound for an index. Then each selected point is checked in grid order: at most
        /// 255, at most the count, and, when nonzero, not already used in the group. Unselected
        /// points are ignored, and index 0 may repeat. Example: three selected points with indexes
        /// 1, 2 and 4 fail at 4, because 4 exceeds 3. Indexes 1, 0 and 0 pass.
        /// </summary>
        private bool validateGridView(List<DNPDGView> currGrids)
        {
            int cnt = 0;
            foreach (DNPDGView dnpView in currGrids)
            {
                foreach (var dnpData in dnpView.RefList)
                {
                    if (dnpData.Selected)
                        cnt++;
                }
            }

            List<int> indexes = new List<int>();
            foreach (DNPDGView dnpView in currGrids)
            {
                foreach (var dnpData in dnpView.RefList)
                {
                    if (dnpData.Selected)
                    {
                        if (dnpData.Index > 255)
                        {
                            // Tag holds the caption InitGrid set, so a failure in any of the seven
                            // analog grids is reported as "Analog Inputs".
                            MessageBox.Show(dnpView.Tag + " Index value must be between 0 and 255");
                            return false;
                        }

                        if (dnpData.Index > cnt)
                        {
                            MessageBox.Show(dnpView.Tag + " Index value must be less than or equal to the number of selected points");
                            return false;
                        }

                        if (dnpData.Index != 0)
                        {
                            if (indexes.Contains(dnpData.Index))
                            {
                                MessageBox.Show(dnpView.Tag + " Index values must be unique");
                                return false;
                            }
                            indexes.Add(dnpData.Index);
                        }
                    }
                }

            }

            return true;
        }

        /// <summary>
        /// Runs on the worker thread started by btnWrite_Click. All packets are built before any is
        /// sent: one per grid in the order bindGrids registered them (binary inputs, binary
        /// outputs, the seven analog grids, analog outputs, counters), then the dead-band packet
        /// last. A dead-band box that does not parse as a byte therefore fails before anything goes
        /// out.
        /// </summary>
        private void writeData()
        {
            try
            {
                serUtil.rd.isWriting = true;
                List<byte[]> datalist = new List<byte[]>();
                foreach (DNPDGView dgView in dgvwList)
                {
                    datalist.Add(DNPExt.CreatePacket(dgView.RefList, COMMANDTYPE.WRITE));
                }
                // add unsolicited responses
                datalist.Add(getDeadBandPacket());

                // Control.Invoke blocks the worker until SetStatus has run on the UI thread.
                this.Invoke(updateStatusChanger, "Sending data");
                for (int i = 0; i <= datalist.Count - 1; i++)
                {
                    // isNetwork is read again for each packet, so the connection is chosen at send
                    // time. The second argument is true only for the final packet.
                    if (!isNetwork)
                    {
                        serUtil.WriteToPort(datalist[i], i == datalist.Count - 1);
                    }
                    else
                    {
                        netUtil.WriteToPort(datalist[i], i == datalist.Count - 1);
                    }
                }
                serUtil.rd.isWriting = false;
                this.Invoke(updateStatusChanger, "Finished sending data");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error sending all data: " + ex.Message);
            }
        }

        private void writeCompleted(int result)
        {
            MessageBox.Show("Write Complete");
        }

        /// <summary>
        /// Creates a byte[] data packet of the unsolicited response settings for class 1, 2 and 3.
        /// the populated values are defined from textboxes on the dnp screen for deadband values
        /// </summary>
        /// <returns></returns>
        private byte[] getDeadBandPacket()
        {
            List<DNPData> dnpDataList = new List<DNPData>();

            DNPData dnpd1 = new DNPData();
            dnpd1.Selected = true;
            dnpd1.Class1 = true;
            // Each class record carries the dead band in PointType, minimum events in PointNo and
            // notification delay in Index, taken from the boxes in that class's column. byte.Parse
            // throws for empty text or for anything outside 0 to 255; txtUnsolicited_Validating
            // rejects such text when focus leaves a box.
            dnpd1.PointType = byte.Parse(txtAIDBC1.Text);
            dnpd1.PointNo = byte.Parse(txtME1.Text);
            dnpd1.Index = byte.Parse(txtND1.Text);

            DNPData dnpd2 = new DNPData();
            dnpd2.Selected = true;
            dnpd2.Class2 = true;
            dnpd2.PointType = byte.Parse(txtAIDBC2.Text);
            dnpd2.PointNo = byte.Parse(txtME2.Text);
            dnpd2.Index = byte.Parse(txtND2.Text);

            DNPData dnpd3 = new DNPData();
            dnpd3.Selected = true;
            dnpd3.Class3 = true;
            dnpd3.PointType = byte.Parse(txtAIDBC3.Text);
            dnpd3.PointNo = byte.Parse(txtME3.Text);
            dnpd3.Index = byte.Parse(txtND3.Text);

            dnpDataList.Add(dnpd1);
            dnpDataList.Add(dnpd2);
            dnpDataList.Add(dnpd3);


            return DNPData.CreatePacket(DATATYPE.DNPdeadband,
                dnpDataList, COMMANDTYPE.WRITE, true);

        }

        /// <summary>
        /// Clears every grid and resets the dead-band boxes first. After ReadData applies the
        /// reply, only the points the device reported show as selected.
        /// </summary>
        private void btnRead_Click(object sender, EventArgs e)
        {
            try
            {
                clearAll();
                
                SetStatus("Writing read command");

                // Use the byte array to control formatting
                byte[] buffer = null;

                // selectedDNPGrd is null while the Unsolicited Responses tab is shown, or when
                // Form1_Load failed before setting it. In either case binary inputs are read.
                if (selectedDNPGrd != null)
                {
                    buffer = DNPExt.CreatePacket(selectedDNPGrd.RefList, COMMANDTYPE.READ);
                }
                else
                {
                    // Use the binaryInputs as a default
                    buffer = DNPExt.CreatePacket(dgvBInputs.RefList,
                    COMMANDTYPE.READ);
                }

                // send the read command to either the serial
                // or the network connection
                if (!isNetwork)
                {
                    // The second argument is false here, as it is for every packet except the last
                    // one in writeData.
                    serUtil.WriteToPort(buffer, false);
                }
                else
                {
                    netUtil.WriteToPort(buffer, false);
                }

                SetStatus("Read command written");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// On a grid's first call, it hands the grid the filtered records through InitView and
        /// registers it in dgvwList; Read, Write, Save and Clear all walk that list. On later calls
        /// the predicate is not applied. Instead every loaded record is matched to the grid's
        /// existing records by PointType, PointNo and DNPType, and a match copies Selected,
        /// ClassType and Index. Loaded records with no match are not added, and existing records
        /// missing from the file keep their values.
        /// </summary>
        private void UpdateDGViews(DNPDGView dgView, Func<DNPData, Boolean> predicate, List<DNPData> datalist)
        {
            if (!dgvwList.Contains(dgView))
            {
                dgView.InitView(datalist.Where(predicate).ToList());
                dgvwList.Add(dgView);
            }
            else
            {
                bool refresh = false;
                foreach (var newDataList in datalist)
                {
                    foreach (var dnpData in dgView.RefList)
                    {
                        if (dnpData.PointType == newDataList.PointType
                            && dnpData.PointNo == newDataList.PointNo
                            && dnpData.DNPType == newDataList.DNPType)
                        {
                            dnpData.Selected = newDataList.Selected;
                            dnpData.ClassType = newDataList.ClassType;
                            dnpData.Index = newDataList.Index;
                            refresh = true;
                        }
                    }
                }
                if (refresh)
                    dgView.Refresh();
            }
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // clean up connection
            serUtil.closeConnection();
        }

        /// <summary>
        /// Toggles the connection of the type chosen in the Connection Type menu. The button text
        /// flips between Connect and Disconnect, and Read and Write are enabled only after a
        /// successful connect. A serial connect passes only the port name from cmbPort.
        /// Disconnecting replaces the closed helper with a new one, so the next connect starts from
        /// a fresh object.
        /// </summary>
        private void btnConnect_Click(object sender, EventArgs e)
        {
            if (!isNetwork)
            {
                if (!serUtil.Connected())
                {
                    SetStatus("Connecting");
                    if (serUtil.ConnectPort(cmbPort.Text))
                    {
                        btnConnect.Text = "Disconnect";
                        SetStatus("Connected");
                        btnWrite.Enabled = true;
                        btnRead.Enabled = true;
                    }
                    else
                    {
                        SetStatus("Disconnected");
                        btnWrite.Enabled = false;
                        btnRead.Enabled = false;
                    }
                }
                else
                {
                    SetStatus("Disconnecting");
                    serUtil.closeConnection();
                    btnWrite.Enabled = false;
                    btnRead.Enabled = false;
                    serUtil = new SerialCommUtil(this);
                    btnConnect.Text = "Connect";
                    SetStatus("Disconnected");
                }
            }
            else
            {
                IPAddress ipAddress = null;
                try
                {
                    // A bad address only shows a message here. When a connection is already open,
                    // the disconnect below still runs.
                    ipAddress = IPAddress.Parse(txtIPAddress.Text);
                }
                catch (Exception)
                {
                    MessageBox.Show("Invalid IPAddress.");
                }

                if (!netUtil.Connected())
                {
                    SetStatus("Connecting");
                    // A malformed address or a non-numeric port fails with no connection tried.
                    int port;
                    if (ipAddress != null && int.TryParse(txtPortNet.Text, out port) && netUtil.connectPort(txtIPAddress.Text, port))
                    {
                        btnConnect.Text = "Disconnect";
                        SetStatus("Connected");
                        btnWrite.Enabled = true;
                        btnRead.Enabled = true;
                    }
                    else
                    {
                        SetStatus("Connection failed");
                        btnWrite.Enabled = false;
                        btnRead.Enabled = false;
                    }
                }
                else
                {
                    SetStatus("Disconnecting");
                    netUtil.closeConnection();
                    btnWrite.Enabled = false;
                    btnRead.Enabled = false;
                    netUtil = new NetworkCommUtil(this);
                    btnConnect.Text = "Connect";
                    SetStatus("Disconnected");
                }
            }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// For testing.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void writeToServerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens its own TCP connection to port 1300 on the local machine and writes one
                // WRITE packet per registered grid. It sends no dead-band packet and goes through
                // neither netUtil nor isNetwork.
                String server = "127.0.0.1";
                // The port number must match that used by the server.
                int port = 1300;
                TcpClient client = new TcpClient(server, port);

                NetworkStream myNetworkStream = client.GetStream();

                byte[] buffer;
                foreach (DNPDGView dgView in dgvwList)
                {
                    buffer = DNPExt.CreatePacket(dgView.RefList,
                    COMMANDTYPE.WRITE);
                    // Write the command data to the network stream.
                    myNetworkStream.Write(buffer, 0, buffer.Length);
                }

                myNetworkStream.Flush();

                myNetworkStream.Close();
                myNetworkStream.Dispose();
                client.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Writes one line per record of every registered grid, in dgvwList and RefList order and
        /// in the field order LoadDataFromCSV reads. DNPType is written as its byte value and
        /// Selected as True or False. FileMode.Create empties an existing file first. If no grid is
        /// registered, the file is left empty.
        /// </summary>
        private void TSBSave_Click(object sender, EventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "CSV | *.csv";
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                // save the data to the file.
                FileStream stream = new FileStream(sfd.FileName, FileMode.Create);

                StreamWriter writer = new StreamWriter(stream);
                foreach (DNPDGView dgView in dgvwList)
                {
                    foreach (DNPData dnp in dgView.RefList)
                    {
                        writer.WriteLine((byte)dnp.DNPType + ","
                            + dnp.Category + ","
                            + dnp.Description + ","
                            + dnp.PointType + ","
                            + dnp.PointNo + ","
                            + dnp.ClassType + ","
                            + dnp.Selected + ","
                            + dnp.Index);
                    }
                }

                writer.Close();
                writer.Dispose();
                stream.Close();
                stream.Dispose();
                stream = null;

                SetStatus("Data saved");
            }
        }

        private void TSBLoad_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "CSV | *.csv";
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // Merges into the grids registered at start-up, or registers them now if
                    // Master.csv failed to load.
                    LoadDataFromCSV(ofd.FileName);
                    SetStatus("Data loaded");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        private void TSBClear_Click(object sender, EventArgs e)
        {
            clearAll();
        }

        /// <summary>
        /// Resets every record of every registered grid to unselected, with class 0 and index 0.
        /// The dead-band boxes go back to the values InitializeComponent gives them: 2 for dead
        /// band, 0 for minimum events and notification delay. btnRead_Click also runs this before
        /// each read.
        /// </summary>
        private void clearAll()
        {
            foreach (DNPDGView dgView in dgvwList)
            {
                var refreshGrid = false;
                foreach (DNPData dnp in dgView.RefList)
                {
                    // clear each of these values
                    dnp.ClassType = 0;
                    dnp.Selected = false;
                    dnp.Index = 0;
                    refreshGrid = true;
                }
                // A grid with no records has nothing to redraw.
                if (refreshGrid)
                {
                    dgView.Refresh();
                }
            }
            
            txtAIDBC1.Text = "2";
            txtAIDBC2.Text = "2";
            txtAIDBC3.Text = "2";

            txtME1.Text = "0";
            txtME2.Text = "0";
            txtME3.Text = "0";

            txtND1.Text = "0";
            txtND2.Text = "0";
            txtND3.Text = "0";
            
            SetStatus("Data cleared");
        }

        /// <summary>
        /// The case numbers follow the order in which InitializeComponent adds tbInputsMain's
        /// pages, so reordering the pages means changing these cases. The Analog Inputs page defers
        /// to whichever inner tab is shown. The Unsolicited Responses page, index 5, leaves no grid
        /// selected.
        /// </summary>
        private void tbInputs_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (tbInputsMain.SelectedIndex)
            {
                case 0:
                    selectedDNPGrd = dgvBInputs;
                    break;
                case 1:
                    selectedDNPGrd = dgvBOutputs;
                    break;
                case 2:
                    SelectAnalogDNPGrid();
                    break;
                case 3: 
                    selectedDNPGrd = dgvAOutputs;
                    break;
                case 4:
                    selectedDNPGrd = dgvCounters;
                    break;
                default:
                    selectedDNPGrd = null;
                    break;
            }

        }

        /// <summary>
        /// Keeps Read aimed at the analog grid on the shown inner tab.
        /// </summary>
        private void tbAInpts_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelectAnalogDNPGrid();
        }

        /// <summary>
        /// The case numbers follow tbAnalog's page order: Meter, Demand, Harmonics, Energy,
        /// Counters, Status, Miscellaneous. That differs from the order bindGrids and
        /// validateGridIndexes use, so match grids by name, not by position.
        /// </summary>
        private void SelectAnalogDNPGrid()
        {
            switch (tbAnalog.SelectedIndex)
            {
                case 0:
                    selectedDNPGrd = dgvAMet;
                    break;
                case 1:
                    selectedDNPGrd = dgvADem;
                    break;
                case 2:
                    selectedDNPGrd = dgvAHrm;
                    break;
                case 3:
                    selectedDNPGrd = dgvAEnrg;
                    break;
                case 4:
                    selectedDNPGrd = dgvACntr;
                    break;
                case 5:
                    selectedDNPGrd = dgvAStat;
                    break;
                case 6:
                    selectedDNPGrd = dgvAMisc;
                    break;
                default:
                    selectedDNPGrd = null;
                    break;
            }
        }

        /// <summary>
        /// InitUnsolicitedTextBox attaches this to all nine Unsolicited Responses boxes. Setting
        /// Cancel keeps focus in the box, and Undo restores the text from before the last edit. For
        /// example, 300 or abc is rejected, while 0 and 255 pass. The range matches the byte.Parse
        /// calls in getDeadBandPacket.
        /// </summary>
        private void txtUnsolicited_Validating(object sender, CancelEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            int num;
            // Text that is not a number, or a number beyond int's range, fails TryParse.
            if (!int.TryParse(textBox.Text, out num))
            {
                e.Cancel = true;
                MessageBox.Show("Value must be between 0 and 255");
                textBox.Undo();
                return;
            }
            if (num < 0 || num > 255)
            {
                e.Cancel = true;
                MessageBox.Show("Value must be between 0 and 255");
                textBox.Undo();
            }
        }

        /// <summary>
        /// false selects serUtil and true selects netUtil in btnConnect_Click, btnRead_Click and
        /// writeData. Only the Connection Type menu items change it.
        /// </summary>
        public bool isNetwork = false;

        /// <summary>
        /// Also shows the matching page of TCMain, whose tab headers are shrunk out of sight.
        /// </summary>
        private void serialToolStripMenuItem_Click(object sender, EventArgs e)
        {
            isNetwork = false;
            TCMain.SelectedTab = tpSerial;
        }

        private void networkToolStripMenuItem_Click(object sender, EventArgs e)
        {
            isNetwork = true;
            TCMain.SelectedTab = tpNetwork;
        }

        /// <summary>
        /// Serves grids that each have their own index space. When column 0 (Select) becomes true,
        /// column 2 (Index) gets one more than the largest Index in the grid, and at least 1. When
        /// it becomes false, Index goes back to 0. Header events (row -1) and changes in other
        /// columns are ignored.
        /// </summary>
        private void dgvSingles_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // no harm in having update the index in large collections
            DNPDGView dgView = (DNPDGView)sender;
            if (e.ColumnIndex == 0)
            {
                if (e.RowIndex != -1)
                {
                    bool value = Convert.ToBoolean(dgView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
                    if (value)
                    {
                        int num = 1;
                        foreach (DNPData dp in dgView.RefList)
                        {
                            if (dp.Index < num)
                                continue;
                            // Indexes below the running value are skipped, and any other index
                            // raises the value to that index plus 1, so the loop ends at the
                            // maximum plus 1. Example: indexes 0, 2 and 5 give 1, then 3, then 6.
                            num = dp.Index + 1;
                        }
                        // If the largest index is 255, num is 256 and the byte cast gives 0.
                        // Setting column 2 raises CellValueChanged again, but with ColumnIndex 2,
                        // so this handler returns without recursing.
                        dgView.Rows[e.RowIndex].Cells[2].Value = (byte)num;
                        return;
                    }
                    dgView.Rows[e.RowIndex].Cells[2].Value = (byte)0;
                }
            }
        }

        /// <summary>
        /// Same as dgvSingles_CellValueChanged, except the next index is taken across all seven
        /// analog grids, matching the shared index space validateGridIndexes checks. Example: Meter
        /// holding 1 and 2 and Demand holding 3 give a newly selected Harmonics point 4. A maximum
        /// of 255 wraps to 0 in the byte cast here as well.
        /// </summary>
        private void dgvAnalogInputs_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // no harm in having update the index in large collections
            DNPDGView dgView = (DNPDGView)sender;
            if (e.ColumnIndex == 0)
            {
                if (e.RowIndex != -1)
                {
                    bool value = Convert.ToBoolean(dgView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
                    if (value)
                    {
                        int num = 1;
                        List<DNPDGView> refView = new List<DNPDGView>();
                        refView.Add(dgvAMet);
                        refView.Add(dgvADem);
                        refView.Add(dgvAHrm);
                        refView.Add(dgvAMisc);
                        refView.Add(dgvAStat);
                        refView.Add(dgvAEnrg);
                        refView.Add(dgvACntr);
                        foreach (DNPDGView view in refView)
                        {
                            foreach (DNPData dp in view.RefList)
                            {
                                if (dp.Index < num)
                                    continue;
                                num = dp.Index + 1;
                            }
                        }
                        
                        dgView.Rows[e.RowIndex].Cells[2].Value = (byte)num;
                        return;
                    }
                    dgView.Rows[e.RowIndex].Cells[2].Value = (byte)0;
                }
            }
        }

        private void howToToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MessageBox.Show(
                "1. Choose Serial or Network from the Connection Type menu, enter the COM port, or the IP address and port, and click Connect.\n\n" +
                "2. Tick Select on each point the device is to report: it gets the next free index. Tick Class 1, 2 or 3 on a selected point, " +
                "and type another index where needed (0 to 255; nonzero indexes are unique and no larger than the number of selected points). " +
                "Drag a row to change the order the points are sent in.\n\n" +
                "3. Set the dead band, minimum events and notification delay of each class on the Unsolicited Responses tab.\n\n" +
                "4. Click Write to send the set-up to the device, or Read to read back the points of the shown tab.\n\n" +
                "5. The Data menu saves the set-up to a CSV file, loads one back, or clears all.",
                "Help");
        }

        /// <summary>
        /// components is disposed only when it is not null. base.Dispose disposes the child
        /// controls held in the form's Controls collection.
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
        /// Builds the whole layout in code. The SuspendLayout and BeginInit calls at the start pair
        /// with the ResumeLayout and EndInit calls at the end, so layout and grid initialisation
        /// run once after every property is set. The order in which pages are added to tbInputsMain
        /// and tbAnalog is what the tab switch handlers rely on. The column order passed to
        /// InitGrid fixes the cell indexes the CellValueChanged handlers use. The form's Load,
        /// FormClosing and every menu and button handler are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            tbInputsMain = new TabControl();
            tbBInput = new TabPage();
            tabBOutput = new TabPage();
            tabAInputs = new TabPage();
            tbAnalog = new TabControl();
            tabMeter = new TabPage();
            tabDemand = new TabPage();
            tabHarmonics = new TabPage();
            tabEnergy = new TabPage();
            tabACntrs = new TabPage();
            tabStat = new TabPage();
            tabMisc = new TabPage();
            tabAOutputs = new TabPage();
            tabCounters = new TabPage();
            tabUnslctd = new TabPage();
            txtND3 = new TextBox();
            txtME3 = new TextBox();
            txtAIDBC3 = new TextBox();
            txtND2 = new TextBox();
            label7 = new Label();
            txtME2 = new TextBox();
            txtAIDBC2 = new TextBox();
            txtND1 = new TextBox();
            label6 = new Label();
            txtME1 = new TextBox();
            label9 = new Label();
            txtAIDBC1 = new TextBox();
            label8 = new Label();
            label5 = new Label();
            label4 = new Label();
            tableLayoutPanel1 = new TableLayoutPanel();
            PnlMain = new Panel();
            TCMain = new TabControl();
            tpSerial = new TabPage();
            label1 = new Label();
            cmbPort = new ComboBox();
            label2 = new Label();
            cmbParitty = new ComboBox();
            cmbBaud = new ComboBox();
            label3 = new Label();
            tpNetwork = new TabPage();
            txtPortNet = new TextBox();
            txtIPAddress = new TextBox();
            LblPort = new Label();
            lblIPAddress = new Label();
            btnRead = new Button();
            btnConnect = new Button();
            btnWrite = new Button();
            ssStatus = new StatusStrip();
            stLabel = new ToolStripStatusLabel();
            toolStripStatusLabel1 = new ToolStripStatusLabel();
            tsLabelVersion = new ToolStripStatusLabel();
            menuStrip1 = new MenuStrip();
            fileToolStripMenuItem = new ToolStripMenuItem();
            TSBClose = new ToolStripMenuItem();
            dataToolStripMenuItem = new ToolStripMenuItem();
            TSBSave = new ToolStripMenuItem();
            TSBLoad = new ToolStripMenuItem();
            TSBClear = new ToolStripMenuItem();
            connectionTypeToolStripMenuItem = new ToolStripMenuItem();
            serialToolStripMenuItem = new ToolStripMenuItem();
            networkToolStripMenuItem = new ToolStripMenuItem();
            helpToolStripMenuItem = new ToolStripMenuItem();
            howToToolStripMenuItem = new ToolStripMenuItem();
            dgvBInputs = new DNPDGView();
            colSlct = new DataGridViewCheckBoxColumn();
            colDesc = new DataGridViewTextBoxColumn();
            colIndex = new DataGridViewTextBoxColumn();
            colCls1 = new DataGridViewCheckBoxColumn();
            colCls2 = new DataGridViewCheckBoxColumn();
            colCls3 = new DataGridViewCheckBoxColumn();
            dgvBOutputs = new DNPDGView();
            dataGridViewCheckBoxColumn1 = new DataGridViewCheckBoxColumn();
            dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            colIndexBin = new DataGridViewTextBoxColumn();
            dataGridViewCheckBoxColumn2 = new DataGridViewCheckBoxColumn();
            dataGridViewCheckBoxColumn3 = new DataGridViewCheckBoxColumn();
            dataGridViewCheckBoxColumn4 = new DataGridViewCheckBoxColumn();
            dgvAMet = new DNPDGView();
            dataGridViewCheckBoxColumn5 = new DataGridViewCheckBoxColumn();
            dataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            colIndexMeter = new DataGridViewTextBoxColumn();
            dataGridViewCheckBoxColumn6 = new DataGridViewCheckBoxColumn();
            dataGridViewCheckBoxColumn7 = new DataGridViewCheckBoxColumn();
            dataGridViewCheckBoxColumn8 = new DataGridViewCheckBoxColumn();
            dgvADem = new DNPDGView();
            dataGridViewCheckBoxColumn17 = new DataGridViewCheckBoxColumn();
            dataGridViewTextBoxColumn5 = new DataGridViewTextBoxColumn();
            colIndexDemand = new DataGridViewTextBoxColumn();
            dataGridViewCheckBoxColumn18 = new DataGridViewCheckBoxColumn();
            dataGridViewCheckBoxColumn19 = new DataGridViewCheckBoxColumn();
            dataGridViewCheckBoxColumn20 = new DataGridViewCheckBoxColumn();
            dgvAHrm = new DNPDGView();
            dataGridViewCheckBoxColumn21 = new DataGridViewCheckBoxColumn();
            dataGridViewTextBoxColumn6 = new DataGridViewTextBoxColumn();
            colIndexHarm = new DataGridViewTextBoxColumn();
            dataGridViewCheckBoxColumn22 = new DataGridViewCheckBoxColumn();
            dataGridViewCheckBoxColumn23 = new DataGridViewCheckBoxColumn();
            dataGridViewCheckBoxColumn24 = new DataGridViewCheckBoxColumn();
            dgvAEnrg = new DNPDGView();
            dataGridViewCheckBoxColumn25 = new DataGridViewCheckBoxColumn();
            dataGridViewTextBoxColumn7 = new DataGridViewTextBoxColumn();
            colIndexEnergy = new DataGridViewTextBoxColumn();
            dataGridViewCheckBoxColumn26 = new DataGridViewCheckBoxColumn();
            dataGridViewCheckBoxColumn27 = new DataGridViewCheckBoxColumn();
            dataGridViewCheckBoxColumn28 = new DataGridViewCheckBoxColumn();
            dgvACntr = new DNPDGView();
            dataGridViewCheckBoxColumn29 = new DataGridViewCheckBoxColumn();
            dataGridViewTextBoxColumn8 = new DataGridViewTextBoxColumn();
            colIndexanalCounters = new DataGridViewTextBoxColumn();
            dataGridViewCheckBoxColumn30 = new DataGridViewCheckBoxColumn();
            dataGridViewCheckBoxColumn31 = new DataGridViewCheckBoxColumn();
            dataGridViewCheckBoxColumn32 = new DataGridViewCheckBoxColumn();
            dgvAStat = new DNPDGView();
            dataGridViewCheckBoxColumn33 = new DataGridViewCheckBoxColumn();
            dataGridViewTextBoxColumn9 = new DataGridViewTextBoxColumn();
            colIndexStatus = new DataGridViewTextBoxColumn();
            dataGridViewCheckBoxColumn34 = new DataGridViewCheckBoxColumn();
            dataGridViewCheckBoxColumn35 = new DataGridViewCheckBoxColumn();
            dataGridViewCheckBoxColumn36 = new DataGridViewCheckBoxColumn();
            dgvAMisc = new DNPDGView();
            dataGridViewCheckBoxColumn37 = new DataGridViewCheckBoxColumn();
            dataGridViewTextBoxColumn10 = new DataGridViewTextBoxColumn();
            colIndexMisc = new DataGridViewTextBoxColumn();
            dataGridViewCheckBoxColumn38 = new DataGridViewCheckBoxColumn();
            dataGridViewCheckBoxColumn39 = new DataGridViewCheckBoxColumn();
            dataGridViewCheckBoxColumn40 = new DataGridViewCheckBoxColumn();
            dgvAOutputs = new DNPDGView();
            dataGridViewCheckBoxColumn9 = new DataGridViewCheckBoxColumn();
            dataGridViewTextBoxColumn3 = new DataGridViewTextBoxColumn();
            colIndexAnOut = new DataGridViewTextBoxColumn();
            dataGridViewCheckBoxColumn10 = new DataGridViewCheckBoxColumn();
            dataGridViewCheckBoxColumn11 = new DataGridViewCheckBoxColumn();
            dataGridViewCheckBoxColumn12 = new DataGridViewCheckBoxColumn();
            dgvCounters = new DNPDGView();
            dataGridViewCheckBoxColumn13 = new DataGridViewCheckBoxColumn();
            dataGridViewTextBoxColumn4 = new DataGridViewTextBoxColumn();
            colIndexCounters = new DataGridViewTextBoxColumn();
            dataGridViewCheckBoxColumn14 = new DataGridViewCheckBoxColumn();
            dataGridViewCheckBoxColumn15 = new DataGridViewCheckBoxColumn();
            dataGridViewCheckBoxColumn16 = new DataGridViewCheckBoxColumn();
            tbInputsMain.SuspendLayout();
            tbBInput.SuspendLayout();
            tabBOutput.SuspendLayout();
            tabAInputs.SuspendLayout();
            tbAnalog.SuspendLayout();
            tabMeter.SuspendLayout();
            tabDemand.SuspendLayout();
            tabHarmonics.SuspendLayout();
            tabEnergy.SuspendLayout();
            tabACntrs.SuspendLayout();
            tabStat.SuspendLayout();
            tabMisc.SuspendLayout();
            tabAOutputs.SuspendLayout();
            tabCounters.SuspendLayout();
            tabUnslctd.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            PnlMain.SuspendLayout();
            TCMain.SuspendLayout();
            tpSerial.SuspendLayout();
            tpNetwork.SuspendLayout();
            ssStatus.SuspendLayout();
            menuStrip1.SuspendLayout();
            ((ISupportInitialize)dgvBInputs).BeginInit();
            ((ISupportInitialize)dgvBOutputs).BeginInit();
            ((ISupportInitialize)dgvAMet).BeginInit();
            ((ISupportInitialize)dgvADem).BeginInit();
            ((ISupportInitialize)dgvAHrm).BeginInit();
            ((ISupportInitialize)dgvAEnrg).BeginInit();
            ((ISupportInitialize)dgvACntr).BeginInit();
            ((ISupportInitialize)dgvAStat).BeginInit();
            ((ISupportInitialize)dgvAMisc).BeginInit();
            ((ISupportInitialize)dgvAOutputs).BeginInit();
            ((ISupportInitialize)dgvCounters).BeginInit();
            SuspendLayout();

            // main data tabs
            tbInputsMain.Controls.Add(tbBInput);
            tbInputsMain.Controls.Add(tabBOutput);
            tbInputsMain.Controls.Add(tabAInputs);
            tbInputsMain.Controls.Add(tabAOutputs);
            tbInputsMain.Controls.Add(tabCounters);
            tbInputsMain.Controls.Add(tabUnslctd);
            tbInputsMain.Dock = DockStyle.Fill;
            tbInputsMain.Location = new Point(3, 46);
            tbInputsMain.Name = "tbInputsMain";
            tbInputsMain.SelectedIndex = 0;
            tbInputsMain.Size = new Size(625, 328);
            tbInputsMain.TabIndex = 0;
            tbInputsMain.SelectedIndexChanged += new EventHandler(tbInputs_SelectedIndexChanged);

            InitTabPage(tbBInput, "tbBInput", dgvBInputs, new Size(617, 302), 0, "Binary Inputs", true);
            InitTabPage(tabBOutput, "tabBOutput", dgvBOutputs, new Size(617, 302), 1, "Binary Outputs", true);
            InitTabPage(tabAInputs, "tabAInputs", tbAnalog, new Size(617, 302), 2, "Analog Inputs", true);

            // analog input tabs
            tbAnalog.Controls.Add(tabMeter);
            tbAnalog.Controls.Add(tabDemand);
            tbAnalog.Controls.Add(tabHarmonics);
            tbAnalog.Controls.Add(tabEnergy);
            tbAnalog.Controls.Add(tabACntrs);
            tbAnalog.Controls.Add(tabStat);
            tbAnalog.Controls.Add(tabMisc);
            tbAnalog.Dock = DockStyle.Fill;
            tbAnalog.Location = new Point(3, 3);
            tbAnalog.Name = "tbAnalog";
            tbAnalog.SelectedIndex = 0;
            tbAnalog.Size = new Size(611, 296);
            tbAnalog.TabIndex = 0;
            tbAnalog.SelectedIndexChanged += new EventHandler(tbAInpts_SelectedIndexChanged);

            InitTabPage(tabMeter, "tabMeter", dgvAMet, new Size(603, 270), 0, "Meter", true);
            InitTabPage(tabDemand, "tabDemand", dgvADem, new Size(603, 270), 1, "Demand", true);
            InitTabPage(tabHarmonics, "tabHarmonics", dgvAHrm, new Size(603, 270), 2, "Harmonics", false);
            InitTabPage(tabEnergy, "tabEnergy", dgvAEnrg, new Size(603, 270), 3, "Energy", false);
            InitTabPage(tabACntrs, "tabACntrs", dgvACntr, new Size(603, 270), 4, "Counters", false);
            InitTabPage(tabStat, "tabStat", dgvAStat, new Size(603, 270), 5, "Status", false);
            InitTabPage(tabMisc, "tabMisc", dgvAMisc, new Size(603, 270), 6, "Miscellaneous", false);
            InitTabPage(tabAOutputs, "tabAOutputs", dgvAOutputs, new Size(617, 302), 3, "Analog Outputs", true);
            InitTabPage(tabCounters, "tabCounters", dgvCounters, new Size(617, 302), 4, "Counters", true);

            // unsolicited responses tab
            tabUnslctd.Controls.Add(txtND3);
            tabUnslctd.Controls.Add(txtME3);
            tabUnslctd.Controls.Add(txtAIDBC3);
            tabUnslctd.Controls.Add(txtND2);
            tabUnslctd.Controls.Add(label7);
            tabUnslctd.Controls.Add(txtME2);
            tabUnslctd.Controls.Add(txtAIDBC2);
            tabUnslctd.Controls.Add(txtND1);
            tabUnslctd.Controls.Add(label6);
            tabUnslctd.Controls.Add(txtME1);
            tabUnslctd.Controls.Add(label9);
            tabUnslctd.Controls.Add(txtAIDBC1);
            tabUnslctd.Controls.Add(label8);
            tabUnslctd.Controls.Add(label5);
            tabUnslctd.Controls.Add(label4);
            InitTabPage(tabUnslctd, "tabUnslctd", null, new Size(617, 302), 5, "Unsolicited Responses", true);

            InitUnsolicitedTextBox(txtND3, "txtND3", new Point(337, 149), "0");
            InitUnsolicitedTextBox(txtME3, "txtME3", new Point(337, 106), "0");
            InitUnsolicitedTextBox(txtAIDBC3, "txtAIDBC3", new Point(337, 65), "2");
            InitUnsolicitedTextBox(txtND2, "txtND2", new Point(248, 149), "0");
            InitLabel(label7, "label7", new Point(358, 49), new Size(41, 13), 0, "Class 3");
            InitUnsolicitedTextBox(txtME2, "txtME2", new Point(248, 106), "0");
            InitUnsolicitedTextBox(txtAIDBC2, "txtAIDBC2", new Point(248, 65), "2");
            InitUnsolicitedTextBox(txtND1, "txtND1", new Point(159, 149), "0");
            InitLabel(label6, "label6", new Point(269, 49), new Size(41, 13), 0, "Class 2");
            InitUnsolicitedTextBox(txtME1, "txtME1", new Point(159, 106), "0");
            InitLabel(label9, "label9", new Point(63, 156), new Size(90, 13), 0, "Notification Delay");
            InitUnsolicitedTextBox(txtAIDBC1, "txtAIDBC1", new Point(159, 65), "2");
            InitLabel(label8, "label8", new Point(69, 113), new Size(84, 13), 0, "Minimum Events");
            InitLabel(label5, "label5", new Point(180, 49), new Size(41, 13), 0, "Class 1");
            InitLabel(label4, "label4", new Point(32, 72), new Size(124, 13), 0, "Analog Input Dead Band");

            // main layout
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(tbInputsMain, 0, 1);
            tableLayoutPanel1.Controls.Add(PnlMain, 0, 0);
            tableLayoutPanel1.Controls.Add(ssStatus, 0, 2);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(0, 24);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 3;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 43F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 22F));
            tableLayoutPanel1.Size = new Size(631, 399);
            tableLayoutPanel1.TabIndex = 0;

            PnlMain.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            PnlMain.Controls.Add(TCMain);
            PnlMain.Controls.Add(btnRead);
            PnlMain.Controls.Add(btnConnect);
            PnlMain.Controls.Add(btnWrite);
            PnlMain.Location = new Point(3, 3);
            PnlMain.Name = "PnlMain";
            PnlMain.Size = new Size(625, 37);
            PnlMain.TabIndex = 1;

            // connection settings
            TCMain.Appearance = TabAppearance.Buttons;
            TCMain.Controls.Add(tpSerial);
            TCMain.Controls.Add(tpNetwork);
            TCMain.ItemSize = new Size(0, 1);
            TCMain.Location = new Point(-2, -5);
            TCMain.Multiline = true;
            TCMain.Name = "TCMain";
            TCMain.SelectedIndex = 0;
            TCMain.Size = new Size(373, 46);
            TCMain.SizeMode = TabSizeMode.Fixed;
            TCMain.TabIndex = 1;

            tpSerial.Controls.Add(label1);
            tpSerial.Controls.Add(cmbPort);
            tpSerial.Controls.Add(label2);
            tpSerial.Controls.Add(cmbParitty);
            tpSerial.Controls.Add(cmbBaud);
            tpSerial.Controls.Add(label3);
            tpSerial.Location = new Point(4, 5);
            tpSerial.Name = "tpSerial";
            tpSerial.Padding = new Padding(3);
            tpSerial.Size = new Size(365, 37);
            tpSerial.TabIndex = 0;
            tpSerial.Text = "tpSerial";
            tpSerial.UseVisualStyleBackColor = true;

            InitLabel(label1, "label1", new Point(6, 10), new Size(56, 13), 0, "COM Port:");
            cmbPort.FormattingEnabled = true;
            cmbPort.Location = new Point(68, 6);
            cmbPort.Name = "cmbPort";
            cmbPort.Size = new Size(62, 21);
            cmbPort.TabIndex = 1;
            InitLabel(label2, "label2", new Point(136, 10), new Size(35, 13), 0, "Baud:");
            cmbParitty.FormattingEnabled = true;
            cmbParitty.Location = new Point(284, 6);
            cmbParitty.Name = "cmbParitty";
            cmbParitty.Size = new Size(62, 21);
            cmbParitty.TabIndex = 1;
            cmbBaud.FormattingEnabled = true;
            cmbBaud.Items.AddRange(new object[] { "9600", "14400", "19200", "28800" });
            cmbBaud.Location = new Point(177, 6);
            cmbBaud.Name = "cmbBaud";
            cmbBaud.Size = new Size(62, 21);
            cmbBaud.TabIndex = 1;
            cmbBaud.Text = "9600";
            InitLabel(label3, "label3", new Point(245, 10), new Size(33, 13), 0, "Parity");

            tpNetwork.Controls.Add(txtPortNet);
            tpNetwork.Controls.Add(txtIPAddress);
            tpNetwork.Controls.Add(LblPort);
            tpNetwork.Controls.Add(lblIPAddress);
            tpNetwork.Location = new Point(4, 5);
            tpNetwork.Name = "tpNetwork";
            tpNetwork.Padding = new Padding(3);
            tpNetwork.Size = new Size(365, 37);
            tpNetwork.TabIndex = 1;
            tpNetwork.Text = "Network";
            tpNetwork.UseVisualStyleBackColor = true;

            txtPortNet.Location = new Point(287, 7);
            txtPortNet.Name = "txtPortNet";
            txtPortNet.Size = new Size(72, 20);
            txtPortNet.TabIndex = 3;
            txtPortNet.Text = "49153";
            txtIPAddress.Location = new Point(71, 7);
            txtIPAddress.Name = "txtIPAddress";
            txtIPAddress.Size = new Size(178, 20);
            txtIPAddress.TabIndex = 2;
            txtIPAddress.Text = "127.0.0.1";
            InitLabel(LblPort, "LblPort", new Point(255, 11), new Size(26, 13), 1, "Port");
            InitLabel(lblIPAddress, "lblIPAddress", new Point(7, 9), new Size(58, 13), 0, "IP Address");

            // buttons
            btnRead.Enabled = false;
            btnRead.Location = new Point(542, 5);
            btnRead.Name = "btnRead";
            btnRead.Size = new Size(75, 23);
            btnRead.TabIndex = 2;
            btnRead.Text = "Read";
            btnRead.UseVisualStyleBackColor = true;
            btnRead.Click += new EventHandler(btnRead_Click);
            btnConnect.Location = new Point(382, 5);
            btnConnect.Name = "btnConnect";
            btnConnect.Size = new Size(75, 23);
            btnConnect.TabIndex = 2;
            btnConnect.Text = "Connect";
            btnConnect.UseVisualStyleBackColor = true;
            btnConnect.Click += new EventHandler(btnConnect_Click);
            btnWrite.Enabled = false;
            btnWrite.Location = new Point(462, 5);
            btnWrite.Name = "btnWrite";
            btnWrite.Size = new Size(75, 23);
            btnWrite.TabIndex = 2;
            btnWrite.Text = "Write";
            btnWrite.UseVisualStyleBackColor = true;
            btnWrite.Click += new EventHandler(btnWrite_Click);

            // status strip
            ssStatus.Items.AddRange(new ToolStripItem[] { stLabel, toolStripStatusLabel1, tsLabelVersion });
            ssStatus.Location = new Point(0, 377);
            ssStatus.Name = "ssStatus";
            ssStatus.Size = new Size(631, 22);
            ssStatus.SizingGrip = false;
            ssStatus.TabIndex = 2;
            ssStatus.Text = "Ready";
            stLabel.Name = "stLabel";
            stLabel.Size = new Size(39, 17);
            stLabel.Text = "Ready";
            stLabel.TextAlign = ContentAlignment.MiddleRight;
            toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            toolStripStatusLabel1.Size = new Size(513, 17);
            toolStripStatusLabel1.Spring = true;
            tsLabelVersion.Name = "tsLabelVersion";
            tsLabelVersion.Size = new Size(64, 17);
            tsLabelVersion.Text = "Version 1.0";

            // menu
            menuStrip1.Items.AddRange(new ToolStripItem[] { fileToolStripMenuItem, dataToolStripMenuItem, connectionTypeToolStripMenuItem, helpToolStripMenuItem });
            menuStrip1.Location = new Point(0, 0);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.Size = new Size(631, 24);
            menuStrip1.TabIndex = 3;
            menuStrip1.Text = "menuStrip1";

            fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { TSBClose });
            fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            fileToolStripMenuItem.Size = new Size(37, 20);
            fileToolStripMenuItem.Text = "&File";
            TSBClose.Name = "TSBClose";
            TSBClose.Size = new Size(103, 22);
            TSBClose.Text = "&Close";
            TSBClose.Click += new EventHandler(exitToolStripMenuItem_Click);

            dataToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { TSBSave, TSBLoad, TSBClear });
            dataToolStripMenuItem.Name = "dataToolStripMenuItem";
            dataToolStripMenuItem.Size = new Size(43, 20);
            dataToolStripMenuItem.Text = "&Data";
            TSBSave.Name = "TSBSave";
            TSBSave.Size = new Size(118, 22);
            TSBSave.Text = "&Save";
            TSBSave.Click += new EventHandler(TSBSave_Click);
            TSBLoad.Name = "TSBLoad";
            TSBLoad.Size = new Size(118, 22);
            TSBLoad.Text = "&Load";
            TSBLoad.Click += new EventHandler(TSBLoad_Click);
            TSBClear.Name = "TSBClear";
            TSBClear.Size = new Size(118, 22);
            TSBClear.Text = "&Clear All";
            TSBClear.Click += new EventHandler(TSBClear_Click);

            connectionTypeToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { serialToolStripMenuItem, networkToolStripMenuItem });
            connectionTypeToolStripMenuItem.Name = "connectionTypeToolStripMenuItem";
            connectionTypeToolStripMenuItem.Size = new Size(110, 20);
            connectionTypeToolStripMenuItem.Text = "&Connection Type";
            serialToolStripMenuItem.Name = "serialToolStripMenuItem";
            serialToolStripMenuItem.Size = new Size(119, 22);
            serialToolStripMenuItem.Text = "&Serial";
            serialToolStripMenuItem.Click += new EventHandler(serialToolStripMenuItem_Click);
            networkToolStripMenuItem.Name = "networkToolStripMenuItem";
            networkToolStripMenuItem.Size = new Size(119, 22);
            networkToolStripMenuItem.Text = "&Network";
            networkToolStripMenuItem.Click += new EventHandler(networkToolStripMenuItem_Click);

            helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { howToToolStripMenuItem });
            helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            helpToolStripMenuItem.Size = new Size(44, 20);
            helpToolStripMenuItem.Text = "&Help";
            howToToolStripMenuItem.Name = "howToToolStripMenuItem";
            howToToolStripMenuItem.Size = new Size(152, 22);
            howToToolStripMenuItem.Text = "&View help";
            howToToolStripMenuItem.Click += new EventHandler(howToToolStripMenuItem_Click);

            // data grids
            InitGrid(dgvBInputs, "dgvBInputs", new Point(3, 3), new Size(611, 296), 0, "Binary Inputs", dgvSingles_CellValueChanged,
                colSlct, "colSlct", colDesc, "colDesc", colIndex, "colIndex",
                colCls1, "colCls1", colCls2, "colCls2", colCls3, "colCls3");
            InitGrid(dgvBOutputs, "dgvBOutputs", new Point(3, 3), new Size(611, 296), 0, "Binary Outputs", dgvSingles_CellValueChanged,
                dataGridViewCheckBoxColumn1, "dataGridViewCheckBoxColumn1", dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1", colIndexBin, "colIndexBin",
                dataGridViewCheckBoxColumn2, "dataGridViewCheckBoxColumn2", dataGridViewCheckBoxColumn3, "dataGridViewCheckBoxColumn3", dataGridViewCheckBoxColumn4, "dataGridViewCheckBoxColumn4");
            InitGrid(dgvAMet, "dgvAMet", new Point(3, 3), new Size(597, 264), 1, "Analog Inputs", dgvAnalogInputs_CellValueChanged,
                dataGridViewCheckBoxColumn5, "dataGridViewCheckBoxColumn5", dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2", colIndexMeter, "colIndexMeter",
                dataGridViewCheckBoxColumn6, "dataGridViewCheckBoxColumn6", dataGridViewCheckBoxColumn7, "dataGridViewCheckBoxColumn7", dataGridViewCheckBoxColumn8, "dataGridViewCheckBoxColumn8");
            InitGrid(dgvADem, "dgvADem", new Point(3, 3), new Size(597, 264), 2, "Analog Inputs", dgvAnalogInputs_CellValueChanged,
                dataGridViewCheckBoxColumn17, "dataGridViewCheckBoxColumn17", dataGridViewTextBoxColumn5, "dataGridViewTextBoxColumn5", colIndexDemand, "colIndexDemand",
                dataGridViewCheckBoxColumn18, "dataGridViewCheckBoxColumn18", dataGridViewCheckBoxColumn19, "dataGridViewCheckBoxColumn19", dataGridViewCheckBoxColumn20, "dataGridViewCheckBoxColumn20");
            InitGrid(dgvAHrm, "dgvAHrm", new Point(0, 0), new Size(603, 270), 1, "Analog Inputs", dgvAnalogInputs_CellValueChanged,
                dataGridViewCheckBoxColumn21, "dataGridViewCheckBoxColumn21", dataGridViewTextBoxColumn6, "dataGridViewTextBoxColumn6", colIndexHarm, "colIndexHarm",
                dataGridViewCheckBoxColumn22, "dataGridViewCheckBoxColumn22", dataGridViewCheckBoxColumn23, "dataGridViewCheckBoxColumn23", dataGridViewCheckBoxColumn24, "dataGridViewCheckBoxColumn24");
            InitGrid(dgvAEnrg, "dgvAEnrg", new Point(0, 0), new Size(603, 270), 1, "Analog Inputs", dgvAnalogInputs_CellValueChanged,
                dataGridViewCheckBoxColumn25, "dataGridViewCheckBoxColumn25", dataGridViewTextBoxColumn7, "dataGridViewTextBoxColumn7", colIndexEnergy, "colIndexEnergy",
                dataGridViewCheckBoxColumn26, "dataGridViewCheckBoxColumn26", dataGridViewCheckBoxColumn27, "dataGridViewCheckBoxColumn27", dataGridViewCheckBoxColumn28, "dataGridViewCheckBoxColumn28");
            InitGrid(dgvACntr, "dgvACntr", new Point(0, 0), new Size(603, 270), 1, "Analog Inputs", dgvAnalogInputs_CellValueChanged,
                dataGridViewCheckBoxColumn29, "dataGridViewCheckBoxColumn29", dataGridViewTextBoxColumn8, "dataGridViewTextBoxColumn8", colIndexanalCounters, "colIndexanalCounters",
                dataGridViewCheckBoxColumn30, "dataGridViewCheckBoxColumn30", dataGridViewCheckBoxColumn31, "dataGridViewCheckBoxColumn31", dataGridViewCheckBoxColumn32, "dataGridViewCheckBoxColumn32");
            InitGrid(dgvAStat, "dgvAStat", new Point(0, 0), new Size(603, 270), 1, "Analog Inputs", dgvAnalogInputs_CellValueChanged,
                dataGridViewCheckBoxColumn33, "dataGridViewCheckBoxColumn33", dataGridViewTextBoxColumn9, "dataGridViewTextBoxColumn9", colIndexStatus, "colIndexStatus",
                dataGridViewCheckBoxColumn34, "dataGridViewCheckBoxColumn34", dataGridViewCheckBoxColumn35, "dataGridViewCheckBoxColumn35", dataGridViewCheckBoxColumn36, "dataGridViewCheckBoxColumn36");
            InitGrid(dgvAMisc, "dgvAMisc", new Point(0, 0), new Size(603, 270), 1, "Analog Inputs", dgvAnalogInputs_CellValueChanged,
                dataGridViewCheckBoxColumn37, "dataGridViewCheckBoxColumn37", dataGridViewTextBoxColumn10, "dataGridViewTextBoxColumn10", colIndexMisc, "colIndexMisc",
                dataGridViewCheckBoxColumn38, "dataGridViewCheckBoxColumn38", dataGridViewCheckBoxColumn39, "dataGridViewCheckBoxColumn39", dataGridViewCheckBoxColumn40, "dataGridViewCheckBoxColumn40");
            InitGrid(dgvAOutputs, "dgvAOutputs", new Point(3, 3), new Size(611, 296), 0, "Analog Outputs", dgvSingles_CellValueChanged,
                dataGridViewCheckBoxColumn9, "dataGridViewCheckBoxColumn9", dataGridViewTextBoxColumn3, "dataGridViewTextBoxColumn3", colIndexAnOut, "colIndexAnOut",
                dataGridViewCheckBoxColumn10, "dataGridViewCheckBoxColumn10", dataGridViewCheckBoxColumn11, "dataGridViewCheckBoxColumn11", dataGridViewCheckBoxColumn12, "dataGridViewCheckBoxColumn12");
            InitGrid(dgvCounters, "dgvCounters", new Point(3, 3), new Size(611, 296), 0, "Counters", dgvSingles_CellValueChanged,
                dataGridViewCheckBoxColumn13, "dataGridViewCheckBoxColumn13", dataGridViewTextBoxColumn4, "dataGridViewTextBoxColumn4", colIndexCounters, "colIndexCounters",
                dataGridViewCheckBoxColumn14, "dataGridViewCheckBoxColumn14", dataGridViewCheckBoxColumn15, "dataGridViewCheckBoxColumn15", dataGridViewCheckBoxColumn16, "dataGridViewCheckBoxColumn16");

            // form
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(631, 423);
            Controls.Add(tableLayoutPanel1);
            Controls.Add(menuStrip1);
            MainMenuStrip = menuStrip1;
            Name = "FrmDNPModule";
            Text = "DNP Module";
            FormClosing += new FormClosingEventHandler(Form1_FormClosing);
            Load += new EventHandler(Form1_Load);

            tbInputsMain.ResumeLayout(false);
            tbBInput.ResumeLayout(false);
            tabBOutput.ResumeLayout(false);
            tabAInputs.ResumeLayout(false);
            tbAnalog.ResumeLayout(false);
            tabMeter.ResumeLayout(false);
            tabDemand.ResumeLayout(false);
            tabHarmonics.ResumeLayout(false);
            tabEnergy.ResumeLayout(false);
            tabACntrs.ResumeLayout(false);
            tabStat.ResumeLayout(false);
            tabMisc.ResumeLayout(false);
            tabAOutputs.ResumeLayout(false);
            tabCounters.ResumeLayout(false);
            tabUnslctd.ResumeLayout(false);
            tabUnslctd.PerformLayout();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            PnlMain.ResumeLayout(false);
            TCMain.ResumeLayout(false);
            tpSerial.ResumeLayout(false);
            tpSerial.PerformLayout();
            tpNetwork.ResumeLayout(false);
            tpNetwork.PerformLayout();
            ssStatus.ResumeLayout(false);
            ssStatus.PerformLayout();
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            ((ISupportInitialize)dgvBInputs).EndInit();
            ((ISupportInitialize)dgvBOutputs).EndInit();
            ((ISupportInitialize)dgvAMet).EndInit();
            ((ISupportInitialize)dgvADem).EndInit();
            ((ISupportInitialize)dgvAHrm).EndInit();
            ((ISupportInitialize)dgvAEnrg).EndInit();
            ((ISupportInitialize)dgvACntr).EndInit();
            ((ISupportInitialize)dgvAStat).EndInit();
            ((ISupportInitialize)dgvAMisc).EndInit();
            ((ISupportInitialize)dgvAOutputs).EndInit();
            ((ISupportInitialize)dgvCounters).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// content may be null for a page whose controls are added separately, as the Unsolicited
        /// Responses page's are. padded adds a 3-pixel Padding, which the inner analog pages from
        /// Harmonics onward do not get.
        /// </summary>
        private static void InitTabPage(TabPage page, string name, Control content, Size size, int tabIndex, string text, bool padded)
        {
            if (content != null)
                page.Controls.Add(content);
            page.Location = new Point(4, 22);
            page.Name = name;
            if (padded)
                page.Padding = new Padding(3);
            page.Size = size;
            page.TabIndex = tabIndex;
            page.Text = text;
            page.UseVisualStyleBackColor = true;
        }

        /// <summary>
        /// Every unsolicited box gets the same size and TabIndex 1, and is wired to
        /// txtUnsolicited_Validating, which holds its text to whole numbers from 0 to 255.
        /// </summary>
        private void InitUnsolicitedTextBox(TextBox textBox, string name, Point location, string text)
        {
            textBox.Location = location;
            textBox.Name = name;
            textBox.Size = new Size(83, 20);
            textBox.TabIndex = 1;
            textBox.Text = text;
            textBox.Validating += new CancelEventHandler(txtUnsolicited_Validating);
        }

        /// <summary>
        /// With AutoSize on, the label sizes itself to its text, so the size argument is only a
        /// starting value.
        /// </summary>
        private static void InitLabel(Label label, string name, Point location, Size size, int tabIndex, string text)
        {
            label.AutoSize = true;
            label.Location = location;
            label.Name = name;
            label.Size = size;
            label.TabIndex = tabIndex;
            label.Text = text;
        }

        /// <summary>
        /// Columns are added as Select, Description, Index, Class 1, Class 2 and Class 3, so Select
        /// is cell 0 and Index is cell 2 in the CellValueChanged handlers. Tag carries the caption
        /// validateGridView puts in front of its messages. Each column's DataPropertyName names the
        /// property of the bound item that the column shows.
        /// </summary>
        private static void InitGrid(DNPDGView grid, string name, Point location, Size size, int tabIndex, string tag,
            DataGridViewCellEventHandler cellValueChanged,
            DataGridViewCheckBoxColumn selectColumn, string selectName,
            DataGridViewTextBoxColumn descColumn, string descName,
            DataGridViewTextBoxColumn indexColumn, string indexName,
            DataGridViewCheckBoxColumn class1Column, string class1Name,
            DataGridViewCheckBoxColumn class2Column, string class2Name,
            DataGridViewCheckBoxColumn class3Column, string class3Name)
        {
            grid.AllowDrop = true;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.AllowUserToResizeRows = false;
            grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            grid.Columns.AddRange(new DataGridViewColumn[] { selectColumn, descColumn, indexColumn, class1Column, class2Column, class3Column });
            grid.Dock = DockStyle.Fill;
            grid.Location = location;
            grid.MultiSelect = false;
            grid.Name = name;
            grid.RowHeadersVisible = false;
            // A whole row is selected, so SelectedRows holds the row that OnMouseMove drags.
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.Size = size;
            grid.TabIndex = tabIndex;
            grid.Tag = tag;
            grid.CellValueChanged += cellValueChanged;

            selectColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            selectColumn.DataPropertyName = "Selected";
            selectColumn.Frozen = true;
            selectColumn.HeaderText = "Select";
            selectColumn.Name = selectName;
            // Select, Description and the three class columns are set read-only, which leaves
            // Index as the only column this method keeps editable.
            selectColumn.ReadOnly = true;
            selectColumn.Width = 43;

            descColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            descColumn.DataPropertyName = "Description";
            descColumn.HeaderText = "Description";
            descColumn.Name = descName;
            descColumn.ReadOnly = true;

            indexColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            indexColumn.DataPropertyName = "Index";
            indexColumn.HeaderText = "Index";
            indexColumn.Name = indexName;
            indexColumn.Width = 58;

            InitClassColumn(class1Column, class1Name, 1);
            InitClassColumn(class2Column, class2Name, 2);
            InitClassColumn(class3Column, class3Name, 3);
        }

        /// <summary>
        /// classNo builds both the bound property name and the header text; for example, 3 gives
        /// Class3 and "Class 3".
        /// </summary>
        private static void InitClassColumn(DataGridViewCheckBoxColumn column, string name, int classNo)
        {
            column.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            column.DataPropertyName = "Class" + classNo;
            column.HeaderText = "Class " + classNo;
            column.Name = name;
            column.ReadOnly = true;
            column.Width = 47;
        }
    }

}
