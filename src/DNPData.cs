/*
 * Builds and parses byte frames for a list of points, where each point is one DNPData row.
 * CreatePacket takes the selected rows in list order, sizes the frame, lets BytesfromDNP lay out
 * the header and 4 bytes per point, then writes a checksum from chcksum_calc into the last byte.
 * DNPfromBytes does the reverse: it checks the checksum against the length in byte 0 before
 * reading any field. DNP_MSG_TYPE holds a frame's fields, and its indexer converts one point entry
 * to or from a DNPData.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace SerialCommunication
{
    public struct DNP_MSG_TYPE
    {
        public byte byte_count;
        public byte command;
        public byte point_type;
        public DATATYPE DNP_DATA_TYPE;
        public byte number_of_points;
        public DNP_DATA_STRUCT[] data;
        public byte checksum;

        /// <summary>
        /// Get returns a new DNPData, so edits to it reach data only when assigned back. Set writes
        /// into the shared data array and requires the same DNPType. Description and Category are
        /// not carried either way.
        /// </summary>
        public DNPData this[int ind]
        {
            get
            {
                return new DNPData
                {
                    DNPType = DNP_DATA_TYPE,
                    ClassType = data[ind].ClassType,
                    PointNo = data[ind].Point_No,
                    PointType = data[ind].Point_Type,
                    Index = data[ind].Index
                };
            }
            set
            {
                if (value.DNPType != DNP_DATA_TYPE) throw new Exception("Different DNPTypes");
                data[ind].ClassType = value.ClassType;
                data[ind].Point_No = value.PointNo;
                data[ind].Point_Type = value.PointType;
                data[ind].Index = value.Index;
            }
        }
    }

    public class DNPData
    {
        public uint read_write_response = 0;
        private bool _selected;

        public string Description { get; set; }
        public string Category { get; set; }
        public byte Index { get; set; }
        public byte PointType { get; set; }
        public byte PointNo { get; set; }
        public byte ClassType { get; set; }
        public DATATYPE DNPType { get; set; }

        /// <summary>
        /// Clearing Selected also resets ClassType to 0, so a deselected row carries no class.
        /// </summary>
        public bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                if (value == false)
                {
                    ClassType = 0x00;
                }
            }
        }

        /// <summary>
        /// Class1 to Class3 all read one ClassType, so at most one is true at a time. Setters do
        /// nothing on an unselected row, and setting any of them false clears ClassType to 0
        /// whatever class it held.
        /// </summary>
        public bool Class1
        {
            get { return ClassType == 1; }
            set { if (Selected) ClassType = (byte)(value ? 0x01 : 0x00); }
        }

        public bool Class2
        {
            get { return ClassType == 2; }
            set { if (Selected) ClassType = (byte)(value ? 0x02 : 0x00); }
        }

        public bool Class3
        {
            get { return ClassType == 3; }
            set { if (Selected) ClassType = (byte)(value ? 0x03 : 0x00); }
        }

        public static byte[] CreatePacket(DATATYPE dnpType, List<DNPData> refList, COMMANDTYPE Command, bool isDeadBand)
        {
            try
            {
                // Only selected rows become points, in list order, so reordering rows in the grid
                // changes the point order in the frame.
                var data = refList.Where(x => x.Selected).Select(x =>
                        new DNP_DATA_STRUCT() { ClassType = x.ClassType, Point_Type = x.PointType, Point_No = x.PointNo, Index = x.Index })
                        .ToArray();

                var num = data.Count();
                // A READ frame is header only: byte_count 6, number_of_points 0, and no point
                // bytes, even when rows are selected.
                if (Command == COMMANDTYPE.READ)
                {
                    num = 0;
                }

                // Layout is a 5-byte header, then 4 bytes per point, then 1 checksum byte. For
                // example, 3 points give 6 + 12 = 18 bytes, with the checksum at offset 17.
                // byte_count fits in a byte only up to 62 points. More overflow, and null is
                // returned.
                DNP_MSG_TYPE message = new DNP_MSG_TYPE()
                {
                    byte_count = checked((byte)(6 + (num * 4))),
                    checksum = 0,
                    command = (byte)Command,
                    number_of_points = (byte)num,
                    point_type = 0x0e,
                    DNP_DATA_TYPE = dnpType,
                    data = data,
                };

                var buffer = BytesfromDNP(message, isDeadBand);
                // BytesfromDNP leaves 0 in the last byte. The checksum over the byte_count-1 bytes
                // before it replaces that 0.
                buffer[message.byte_count - 1] = chcksum_calc(buffer, message.byte_count - 1);

                return buffer;
            }
            catch (Exception ex)
            {
                MessageBox.Show("CreatePacket: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Point ii fills offsets 4ii+5 to 4ii+8, so point 0 takes bytes 5–8 and point 1 takes
        /// 9–12. The deadband layout puts ClassType first instead of third. If an index error
        /// occurs, a message is shown and the partly filled buffer is still returned.
        /// </summary>
        public static byte[] BytesfromDNP(DNP_MSG_TYPE arg, bool isDeadBand)
        {
            var buffer = new byte[arg.byte_count];
            try
            {
                buffer[0] = arg.byte_count;
                buffer[1] = arg.command;
                buffer[2] = arg.point_type;
                buffer[3] = (byte)arg.DNP_DATA_TYPE;
                buffer[4] = arg.number_of_points;
                if (arg.number_of_points > 0)
                {
                    int ii;
                    if (isDeadBand == false)
                    {
                        for (ii = 0; ii < arg.data.Count(); ii++)
                        {
                            buffer[(4 * (ii + 1)) + 1] = arg.data[ii].Point_Type;
                            buffer[(4 * (ii + 1)) + 2] = arg.data[ii].Point_No;
                            buffer[(4 * (ii + 1)) + 3] = arg.data[ii].ClassType;
                            buffer[(4 * (ii + 1)) + 4] = arg.data[ii].Index;
                        }
                    }
                    else
                    {
                        for (ii = 0; ii < arg.data.Count(); ii++)
                        {
                            buffer[(4 * (ii + 1)) + 1] = arg.data[ii].ClassType;
                            buffer[(4 * (ii + 1)) + 2] = arg.data[ii].Point_Type;
                            buffer[(4 * (ii + 1)) + 3] = arg.data[ii].Point_No;
                            buffer[(4 * (ii + 1)) + 4] = arg.data[ii].Index;
                        }
                    }
                }
                buffer[arg.byte_count - 1] = arg.checksum;
            }
            catch (Exception ex)
            {
                MessageBox.Show("BytesfromDNP: " + ex.Message);
            }

            return buffer;
        }

        /// <summary>
        /// Reply headers are read with the data type at offset 2 and the point type at offset 3,
        /// the reverse of BytesfromDNP. Header fields beyond the array's length stay 0. A frame
        /// whose checksum fails comes back empty, with byte_count 0 and data null.
        /// </summary>
        public static DNP_MSG_TYPE DNPfromBytes(byte[] arg)
        {
            DNP_MSG_TYPE DNP_response = new DNP_MSG_TYPE();
            try
            {
                // Byte 0 is taken as the frame length. An empty array, or a length past the
                // array's end, throws into the outer catch, and the default struct is returned.
                var checksum = chcksum_calc(arg, arg[0] - 1);
                if (checksum == arg[arg[0] - 1])
                {
                    DNP_response.byte_count = arg[0];
                }
                else
                {
                    return DNP_response;
                }

                try
                {
                    if (arg.Length > 0)
                    {
                        DNP_response.byte_count = arg[0];
                    }
                    if (arg.Length > 1)
                    {
                        DNP_response.command = arg[1];
                    }
                    if (arg.Length > 2)
                    {
                        DNP_response.DNP_DATA_TYPE = (DATATYPE)arg[2];
                    }
                    if (arg.Length > 3)
                    {
                        DNP_response.point_type = arg[3];
                    }
                    if (arg.Length > 4)
                    {
                        DNP_response.number_of_points = arg[4];
                    }
                    // Points are read in the non-deadband order. If the array is shorter than 4n+5
                    // bytes, the inner catch reports the error and returns the header fields with
                    // data still null.
                    var temp_struct = new DNP_DATA_STRUCT[DNP_response.number_of_points];

                    for (int ii = 0; ii < temp_struct.Count(); ii++)
                    {
                        temp_struct[ii].Point_Type = arg[(4 * (ii + 1)) + 1];
                        temp_struct[ii].Point_No = arg[(4 * (ii + 1)) + 2];
                        temp_struct[ii].ClassType = arg[(4 * (ii + 1)) + 3];
                        temp_struct[ii].Index = arg[(4 * (ii + 1)) + 4];
                    }
                    DNP_response.data = temp_struct;
                    DNP_response.checksum = arg[DNP_response.byte_count - 1];
                }
                catch (Exception ex)
                {
                    StackTrace st = new StackTrace(ex, true);
                    StackFrame frame = st.GetFrame(0);
                    int line = frame.GetFileLineNumber();
                    string innerData = ex.InnerException != null ? ex.InnerException.Data.ToString() : "";
                    MessageBox.Show("Read portion of DNPfromBytes: " + ex.Message + " len: " + arg.Length + innerData + " ln: " + line);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("DNPfromBytes: " + ex.Message);
            }

            return DNP_response;
        }

        /// <summary>
        /// Adds the first len bytes modulo 256 and returns the two's complement, so a whole frame,
        /// checksum included, sums to 0 modulo 256. Example: 0x06,0x01,0x0E,0x02,0x00 sum to 0x17,
        /// giving 0xE9, and 0x17+0xE9 = 0x100. A zero sum or len ≤ 0 gives 0.
        /// </summary>
        public static byte chcksum_calc(byte[] data, int len)
        {
            try
            {
                byte num = 0;
                if (len > 0)
                {
                    if (len > 1)
                    {
                        for (byte aa = 0; aa < len; aa++)
                        {
                            num += data[aa];
                        }
                    }
                    else
                    {
                        num = data[0];
                    }
                }
                else
                {
                    num = 0;
                }

                return (byte)(0x100 - num);
            }
            catch (Exception ex)
            {
                MessageBox.Show("chcksum_calc: " + ex.Message);
            }

            return 0;
        }
    }
}
