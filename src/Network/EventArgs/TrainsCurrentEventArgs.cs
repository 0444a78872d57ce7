using System.Net.Sockets;
using static Common.Multiplayer.MPTypes;

namespace Common.Network.EventArgs
{
    /// <summary>
    /// Arguments for the trains current list event.
    /// </summary>
    public class TrainsCurrentEventArgs : SpecialNetworkEventArgs
    {
        /// <summary>
        /// TrainsCurrent reads the packet's array on every access and returns that same instance; a
        /// null packet makes it throw NullReferenceException.
        /// </summary>
        private readonly Packets.TrainsCurrentPacket tcPacket;

        internal TrainsCurrentEventArgs(NetworkManagerConnection sender, Packets.TrainsCurrentPacket packet)
            : base(sender)
        {
            // Set.
            this.tcPacket = packet;
        }

        /// <summary>
        /// The list of current trains.
        /// </summary>
        public TrainCurrent[] TrainsCurrent
        {
            get { return tcPacket.TrainsCurrent; }
        }
    }
}
