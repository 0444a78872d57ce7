/*
 * Copies the pause flag, simulation time and speed multiplier from a time packet.
 */
using System;
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    public class SimTimeEventArgs : SpecialNetworkEventArgs
    {
        internal SimTimeEventArgs(NetworkManagerConnection sender, SimTimePacket packet)
            : base(sender)
        {
            this.Paused = packet.Paused;
            this.SimTime = packet.SimTime;
            this.SpeedMultiplier = packet.SpeedMultiplier;
        }


        public bool Paused { get; protected set; }
        public DateTime SimTime { get; protected set; }
        /// <summary>
        /// Stored as a double, while the setup args expose SpeedMultiplier as a float.
        /// </summary>
        public double SpeedMultiplier { get; protected set; }
    }
}
