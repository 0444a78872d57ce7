using System;
using Common.Network.Packets;  

namespace Common.Network.EventArgs
{
    public class NumberEntryEventArgs : SpecialNetworkEventArgs
    {
        private NumberEntryPacket packet; 
        public NumberEntryEventArgs(NetworkManagerConnection socket, NumberEntryPacket packet)
            : base(socket)
        {
            this.packet = packet; 
        }
        public string[] Commands
        {
            get { return this.packet.Commands; }
        }
    }
}
