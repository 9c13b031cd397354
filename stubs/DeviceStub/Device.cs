// Plain stand-in for the metering device that the DNP Module configures; it is not the device.
// It keeps the points and unsolicited settings written to it and answers reads from them, over
// TCP on loopback and over a serial line (one end of a socat pty pair). Every reply is computed
// from the frames it received.
//
// Frames: [byte_count, command, ...] with every byte, checksum included, summing to 0 mod 256.
// Requests carry the data type at offset 3 and n at offset 4; replies carry the data type at
// offset 2 and 0x0E at offset 3. Entries are 4 bytes each and are kept as they were written.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DeviceStub
{
    public class Device
    {
        const byte READ = 1, WRITE = 2, RESPONSE = 129, SETTINGS = 34;

        readonly object sync = new object();
        readonly Dictionary<byte, List<byte[]>> points = new Dictionary<byte, List<byte[]>>();
        // data types written since the last settings frame, which ends a Write batch.
        readonly HashSet<byte> writtenInBatch = new HashSet<byte>();
        List<byte[]> settings;

        /// <summary>
        /// DeviceStub.exe [--tcp PORT] [--serial PATH]
        /// </summary>
        public static void Main(string[] args)
        {
            var device = new Device();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--tcp")
                    device.ServeTcp(int.Parse(args[i + 1]));
                else if (args[i] == "--serial")
                    device.ServeSerial(args[i + 1]);
            }
            Console.WriteLine("Device stand-in running");
            Thread.Sleep(Timeout.Infinite);
        }

        public void ServeTcp(int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Background(() =>
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    Background(() => Serve(client.GetStream(), client.GetStream()));
                }
            });
        }

        public void ServeSerial(string path)
        {
            // One stream each way: Mono's FileStream shares one buffer between reads and writes.
            var input = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
            var output = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
            Background(() => Serve(input, output));
        }

        static void Background(ThreadStart work)
        {
            new Thread(work) { IsBackground = true }.Start();
        }

        void Serve(Stream input, Stream output)
        {
            try
            {
                while (true)
                {
                    int len = input.ReadByte();
                    if (len < 0)
                        return;
                    if (len == 0)
                        continue;
                    var frame = new byte[len];
                    frame[0] = (byte)len;
                    for (int got = 1; got < len; )
                    {
                        int n = input.Read(frame, got, len - got);
                        if (n <= 0)
                            return;
                        got += n;
                    }
                    foreach (var reply in Handle(frame))
                        output.Write(reply, 0, reply.Length);
                    output.Flush();
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }

        /// <summary>
        /// The replies to one received frame. A frame whose checksum or length is wrong is dropped.
        /// </summary>
        public List<byte[]> Handle(byte[] frame)
        {
            var replies = new List<byte[]>();
            byte sum = 0;
            foreach (byte b in frame)
                sum += b;
            if (sum != 0 || frame.Length < 6 || frame.Length != 6 + 4 * frame[4])
                return replies;

            byte command = frame[1], type = frame[3];
            var entries = new List<byte[]>();
            for (int i = 0; i < frame[4]; i++)
            {
                var entry = new byte[4];
                Array.Copy(frame, 5 + 4 * i, entry, 0, 4);
                entries.Add(entry);
            }

            lock (sync)
            {
                if (command == WRITE && type == SETTINGS)
                {
                    settings = entries;
                    writtenInBatch.Clear();
                }
                else if (command == WRITE)
                {
                    if (writtenInBatch.Add(type))
                        points[type] = new List<byte[]>();
                    points[type].AddRange(entries);
                }
                else if (command == READ)
                {
                    List<byte[]> stored;
                    replies.Add(Reply(type, points.TryGetValue(type, out stored) ? stored : new List<byte[]>()));
                    if (settings != null)
                        replies.Add(Reply(SETTINGS, settings));
                }
            }
            return replies;
        }

        static byte[] Reply(byte type, List<byte[]> entries)
        {
            var frame = new byte[6 + 4 * entries.Count];
            frame[0] = (byte)frame.Length;
            frame[1] = RESPONSE;
            frame[2] = type;
            frame[3] = 0x0E;
            frame[4] = (byte)entries.Count;
            for (int i = 0; i < entries.Count; i++)
                Array.Copy(entries[i], 0, frame, 5 + 4 * i, 4);
            byte sum = 0;
            for (int i = 0; i < frame.Length - 1; i++)
                sum += frame[i];
            frame[frame.Length - 1] = (byte)(0x100 - sum);
            return frame;
        }
    }
}
