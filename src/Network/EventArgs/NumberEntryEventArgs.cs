/*
 * Exposes the command strings from a number entry packet; the array is the packet's own.
 */
using System;
using Common.Network.Packets;  

namespace Common.Network.EventArgs
{
    public class NumberEntryEventArgs : SpecialNetworkEventArgs
    {
        private NumberEntryPacket packet; 
        public NumberEntryEventArgs(NetworkManagerConnection sender, NumberEntryPacket packet)
            : base(sender)
        {
            this.packet = packet; 
        }
        public string[] Commands
        {
            get { return this.packet.Commands; }
        }
    }
}
