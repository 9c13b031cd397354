using System;
using System.IO;
using System.Threading;

namespace SerialCommunication
{
    /// <summary>
    /// Reads the device's reply frames from a connection's stream on a background thread and
    /// hands each to the form on its UI thread. A frame's first byte is its length.
    /// </summary>
    public class FrameReader
    {
        FrmDNPModule frm;
        Stream stream;

        // set by writeData around a Write batch; frames read meanwhile are dropped.
        public volatile bool isWriting = false;

        public FrameReader(FrmDNPModule frm)
        {
            this.frm = frm;
        }

        public void Start(Stream stream)
        {
            this.stream = stream;
            Thread thread = new Thread(ReadFrames);
            // A background thread, so an open connection does not keep the process alive.
            thread.IsBackground = true;
            thread.Start();
        }

        private void ReadFrames()
        {
            try
            {
                while (true)
                {
                    int len = NextByte();
                    if (len < 0)
                        return;
                    if (len == 0)
                        continue;

                    byte[] frame = new byte[len];
                    frame[0] = (byte)len;
                    for (int i = 1; i < len; i++)
                    {
                        int b = NextByte();
                        if (b < 0)
                            return;
                        frame[i] = (byte)b;
                    }

                    if (!isWriting)
                        frm.Invoke(frm.updateReadChanger, DNPData.DNPfromBytes(frame));
                }
            }
            catch (Exception)
            {
                // the connection was closed or the form has gone; the thread ends.
            }
        }

        /// <summary>
        /// The next byte, or -1 at the end of the stream. A read timeout only means that nothing
        /// has come yet.
        /// </summary>
        private int NextByte()
        {
            while (true)
            {
                try
                {
                    return stream.ReadByte();
                }
                catch (TimeoutException) { }
            }
        }
    }
}
