/*
 * Carries the simulation clock: a pause flag, the current simulated time and a speed multiplier as
 * a double, written and read in that order. The parameterless constructor starts paused at
 * DateTime.MinValue with a multiplier of 0; the stream constructor fills the fields through
 * Deserialize.
 */
using System;
using Common.IO;

namespace Common.Network.Packets
{
    public class SimTimePacket : INetworkPacket
    {
        internal SimTimePacket()
        {
            Paused = true;
            SimTime = DateTime.MinValue;
            SpeedMultiplier = 0;
        }

        /// <summary>
        /// The cast is needed because Deserialize is an explicit interface implementation and
        /// cannot be called on this directly.
        /// </summary>
        internal SimTimePacket(StreamHelper stream)
        {
            (this as INetworkPacket).Deserialize(stream);
        }

        public SimTimePacket(DateTime simtime, double speedmultiplier, bool paused)
        {
            Paused = paused;
            SimTime = simtime;
            SpeedMultiplier = speedmultiplier;
        }

        public bool Paused { get; protected set; }

        public DateTime SimTime { get; protected set; }

        public double SpeedMultiplier { get; protected set; }

        #region INetworkPacket Members

        void INetworkPacket.Deserialize(StreamHelper stream)
        {
            Paused = stream.ReadBool();
            SimTime = stream.ReadDateTime();
            SpeedMultiplier = stream.ReadDouble();
        }

        void INetworkPacket.Serialize(StreamHelper stream)
        {
            stream.Write(Paused);
            stream.Write(SimTime);
            stream.Write(SpeedMultiplier);
        }

        #endregion
    }
}
