/*
 * Exposes a packet's value string and blink flag.
 */
using System;
using Common.Network.Packets;  

namespace Common.Network.EventArgs
{
    public class ZNP801EventArgs : SpecialNetworkEventArgs
    {
        private ZNP801Packet packet; 
        public ZNP801EventArgs(NetworkManagerConnection sender, ZNP801Packet packet)
            : base(sender)
        {
            this.packet = packet; 
        }
        /// <summary>
        /// Read from the packet's fields each time the property is called.
        /// </summary>
        public string Value
        {
            get { return this.packet.value; }
        }
        public bool Blink
        {
            get { return this.packet.blink; }
        }
    }
}
