/*
 * Tests the DNP frame builder, checksum and reply parser as they round-trip byte arrays. Outgoing
 * frames are built from a fixed point list, and each one must sum to zero modulo 256 with its
 * trailing checksum. Replies are checksummed with the same routine before parsing, so a corrupted
 * byte leaves the message empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SerialCommunication;
using Xunit;

namespace DNPModule.Tests
{
    public class PacketTests
    {
        static DNPData Point(byte type, byte no, byte cls, byte index, bool selected = true) =>
            new DNPData { DNPType = DATATYPE.BINARY_OUTPUTS, PointType = type, PointNo = no, Selected = selected, ClassType = cls, Index = index };

        /// <summary>
        /// The second point is unselected, so WRITE frames carry only the first and third.
        /// </summary>
        static readonly List<DNPData> points = new List<DNPData> { Point(1, 5, 2, 3), Point(1, 6, 1, 1, false), Point(4, 7, 3, 2) };

        static void AssertSumsToZero(byte[] frame) => Assert.Equal(0, frame.Sum(b => b) % 256);

        [Fact]
        public void ReadIsSixBytesWithNoEntries()
        {
            var frame = new BindingList<DNPData>(points).CreatePacket(COMMANDTYPE.READ);

            // A READ frame is only the five header bytes plus the checksum, with an entry count of
            // zero.
            Assert.Equal(new byte[] { 6, 1, 0x0E, 10, 0 }, frame.Take(5));
            Assert.Equal(6, frame.Length);
            AssertSumsToZero(frame);
        }

        [Fact]
        public void WriteCarriesSelectedPointsInListOrder()
        {
            var frame = new BindingList<DNPData>(points).CreatePacket(COMMANDTYPE.WRITE);

            // The length byte 14 is 5 header bytes plus 2 entries of 4 bytes plus 1 checksum byte.
            Assert.Equal(new byte[] { 14, 2, 0x0E, 10, 2, 1, 5, 2, 3, 4, 7, 3, 2 }, frame.Take(13));
            AssertSumsToZero(frame);
        }

        [Fact]
        public void DeadBandEntriesPutTheClassFirst()
        {
            var frame = DNPData.CreatePacket(DATATYPE.DNPdeadband, points, COMMANDTYPE.WRITE, true);

            // Deadband entries are ordered class, type, number, index, so point (1,5,2,3) becomes
            // 2,1,5,3.
            Assert.Equal(new byte[] { 14, 2, 0x0E, 34, 2, 2, 1, 5, 3, 3, 4, 7, 2 }, frame.Take(13));
            AssertSumsToZero(frame);
        }

        [Fact]
        public void ChecksumMakesTheSumZero()
        {
            // Only the first two bytes count: 0x20+0x0A=0x2A, and 0x100-0x2A=0xD6, while 0xFF is
            // ignored.
            Assert.Equal(0xD6, DNPData.chcksum_calc(new byte[] { 0x20, 0x0A, 0xFF }, 2));
            Assert.Equal(0x100 - 0x2A, DNPData.chcksum_calc(new byte[] { 0x2A }, 1));
            Assert.Equal(0, DNPData.chcksum_calc(new byte[0], 0));
        }

        [Fact]
        public void ReplyIsReadWithTheDataTypeAtOffsetTwo()
        {
            var reply = new byte[] { 10, 0x81, 30, 0x0E, 1, 4, 9, 3, 2, 0 };
            reply[9] = DNPData.chcksum_calc(reply, 9);

            var msg = DNPData.DNPfromBytes(reply);

            Assert.Equal(DATATYPE.ANALOG_INPUTS, msg.DNP_DATA_TYPE);
            Assert.Equal(0x0E, msg.point_type);
            var point = msg[0];
            Assert.Equal(new byte[] { 4, 9, 3, 2 }, new[] { point.PointType, point.PointNo, point.ClassType, point.Index });
            Assert.Equal(DATATYPE.ANALOG_INPUTS, point.DNPType);

            // Flipping one bit breaks the checksum, so parsing yields no data and a zero byte
            // count.
            reply[6] ^= 0x10;
            msg = DNPData.DNPfromBytes(reply);
            Assert.Null(msg.data);
            Assert.Equal(0, msg.byte_count);
        }

        [Fact]
        public void IndexerStoresOnlyPointsOfItsOwnType()
        {
            var msg = new DNP_MSG_TYPE { DNP_DATA_TYPE = DATATYPE.COUNTER_INPUTS, data = new DNP_DATA_STRUCT[1] };

            msg[0] = new DNPData { DNPType = DATATYPE.COUNTER_INPUTS, PointType = 2, PointNo = 8, ClassType = 1, Index = 4 };

            Assert.Equal(8, msg.data[0].Point_No);
            // Assert.Throws requires exactly Exception, not a subclass, for a point of another
            // data type.
            Assert.Throws<Exception>(() => msg[0] = new DNPData { DNPType = DATATYPE.BINARY_INPUTS });
        }
    }
}
