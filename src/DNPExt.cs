/*
 * Builds a non-deadband packet using the first row's DNPType, so the list must not be empty.
 */
using System.ComponentModel;
using System.Linq;

namespace SerialCommunication
{
    public static class DNPExt
    {
        public static byte[] CreatePacket(this BindingList<DNPData> refList, COMMANDTYPE Command)
        {
            return DNPData.CreatePacket(refList[0].DNPType, refList.ToList(), Command, false);
        }
    }
}
