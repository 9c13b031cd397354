using System;
using System.IO.Ports;

namespace SerialCommunication
{
    /// <summary>
    /// Serial connection to the device, at the form's shown defaults: 9600 baud, no parity, 8
    /// data bits and one stop bit.
    /// </summary>
    public class SerialCommUtil
    {
        FrmDNPModule frm;
        SerialPort port;

        // reads the device's replies once connected.
        public FrameReader rd;

        public SerialCommUtil(FrmDNPModule frm)
        {
            this.frm = frm;
            rd = new FrameReader(frm);
        }

        /// <summary>
        /// Returns false when the port cannot be opened.
        /// </summary>
        public bool ConnectPort(string portName)
        {
            try
            {
                port = new SerialPort(portName, 9600, Parity.None, 8, StopBits.One);
                // Lets the reader see a closed port instead of waiting on it for ever.
                port.ReadTimeout = 100;
                port.Open();
                rd.Start(port.BaseStream);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool Connected()
        {
            return port != null && port.IsOpen;
        }

        /// <summary>
        /// last is true for the final packet of a Write batch; the form is told once it is sent.
        /// </summary>
        public void WriteToPort(byte[] packet, bool last)
        {
            port.Write(packet, 0, packet.Length);
            if (last)
                frm.Invoke(frm.writeCompleteChanger, 0);
        }

        public void closeConnection()
        {
            if (Connected())
                port.Close();
        }
    }
}
