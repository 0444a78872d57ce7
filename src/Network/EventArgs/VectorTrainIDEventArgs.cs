using System.Net.Sockets;
using static Common.Multiplayer.MPTypes;

namespace Common.Network.EventArgs
{
    /// <summary>
    /// Arguments for the vector train ID event.
    /// </summary>
    public class VectorTrainIDEventArgs : SpecialNetworkEventArgs
    {
        /// <summary>
        /// Keeps the packet's array instance, so a handler that edits an element also edits the
        /// packet.
        /// </summary>
        internal VectorTrainIDEventArgs(NetworkManagerConnection sender, Packets.VectorTrainIDPacket packet)
            : base(sender)
        {
            //Set.
            this.TrainIDs = packet.TrainIDs;
        }

        /// <summary>
        /// The vector train IDs with all the refreshed information.
        /// </summary>
        public TrainVectorID[] TrainIDs
        {
            get;
            protected set;
        }
    }
}
