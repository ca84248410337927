// Stand-in for the outside CommLayerInterface.CommunicationMessage: the reply to a memory-bank
// request (the bytes, the start address and the node) and the (empty) status event arguments.
using System;
using NetworkLayout;

namespace CommLayerInterface
{
    public class CommunicationMessage
    {
        public byte[] Data { get; set; }
        public byte Addr { get; set; }
        public NetworkNode Node { get; set; }
        public bool Success { get; set; } = true;
    }

    public class StatusEventArgs : EventArgs
    {
    }
}
