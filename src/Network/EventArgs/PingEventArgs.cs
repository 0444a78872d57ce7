/*
 * Works out the round-trip time from a pong packet.
 */
using System;
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    public class PingEventArgs : SpecialNetworkEventArgs
    {
        internal PingEventArgs(NetworkManagerConnection client, PongPacket packet)
            : base(client)
        {
            // Subtracts the echoed Ticks from the current local time. Example: ticks from 50 ms
            // ago give a 50 ms TimeSpan.
            this.TimeSpan = TimeSpan.FromTicks(DateTime.Now.Ticks - packet.Ticks);
        }


        public TimeSpan TimeSpan { get; private set; }
    }
}
