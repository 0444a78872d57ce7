/*
 * Passes a simulation object update packet to handlers unchanged.
 */
using System;
using Common.Network.Packets; 

namespace Common.Network.EventArgs
{
    public class SimObjectUpdateEventArgs : SpecialNetworkEventArgs
    {
        private SimObjUpdatePacket packet;
        public SimObjectUpdateEventArgs(NetworkManagerConnection sender, SimObjUpdatePacket packet)
            : base(sender)
        {
            this.packet = packet; 
        }
        public SimObjUpdatePacket Data
        {
            get { return this.packet; }
        }
    }
}
