using System;
using System.Net;
using System.Net.Sockets;

namespace SerialCommunication
{
    /// <summary>
    /// TCP connection to the device.
    /// </summary>
    public class NetworkCommUtil
    {
        FrmDNPModule frm;
        TcpClient client;
        NetworkStream stream;

        // reads the device's replies once connected.
        FrameReader rd;

        public NetworkCommUtil(FrmDNPModule frm)
        {
            this.frm = frm;
            rd = new FrameReader(frm);
        }

        /// <summary>
        /// Returns false when the connection cannot be made, a malformed address included.
        /// </summary>
        public bool connectPort(string ip, int port)
        {
            try
            {
                client = new TcpClient();
                client.Connect(IPAddress.Parse(ip), port);
                stream = client.GetStream();
                rd.Start(stream);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool Connected()
        {
            return client != null && client.Connected;
        }

        /// <summary>
        /// last is true for the final packet of a Write batch; the form is told once it is sent.
        /// </summary>
        public void WriteToPort(byte[] packet, bool last)
        {
            stream.Write(packet, 0, packet.Length);
            if (last)
                frm.Invoke(frm.writeCompleteChanger, 0);
        }

        public void closeConnection()
        {
            if (client != null)
                client.Close();
        }
    }
}
