using System.Net.Sockets;
using static Common.Multiplayer.MPTypes;

namespace Common.Network.EventArgs
{
    /// <summary>
    /// Arguments for the trains upcoming list event.
    /// </summary>
    public class TrainsUpcomingEventArgs : SpecialNetworkEventArgs
    {
        /// <summary>
        /// TrainsUpcoming reads the packet's array on every access and returns that same instance,
        /// not a copy.
        /// </summary>
        private readonly Packets.TrainsUpcomingPacket tuPacket;

        internal TrainsUpcomingEventArgs(NetworkManagerConnection sender, Packets.TrainsUpcomingPacket packet)
            : base(sender)
        {
            // Set.
            this.tuPacket = packet;
        }

        /// <summary>
        /// The list of upcoming trains.
        /// </summary>
        public TrainUpcoming[] TrainsUpcoming
        {
            get { return tuPacket.TrainsUpcoming; }
        }
    }
}
