using System.Net.Sockets;

namespace Common.Network.EventArgs
{
    /// <summary>
    /// Arguments for the train ID list update event.
    /// </summary>
    public class TrainIDListUpdateEventArgs : SpecialNetworkEventArgs
    {
        internal TrainIDListUpdateEventArgs(NetworkManagerConnection sender, Packets.TrainIDListUpdatePacket packet)
            : base(sender)
        {
            // Set.
            Action = packet.Action;
            // May be null. Read Count rather than TrainIDs.Length so a handler does not throw
            // NullReferenceException.
            TrainIDs = packet.TrainIDs;
        }

        /// <summary>
        /// The action that was performed or that is to be performed on the train ID list.
        /// </summary>
        public Packets.TrainIDListUpdatePacket.TrainIDListAction Action
        {
            get;
            protected set;
        }
        /// <summary>
        /// The output safe count of the list.
        /// </summary>
        public int Count
        {
            // A null list and an empty array both report 0.
            get { if (TrainIDs != null) { return TrainIDs.Length; } else { return 0; } }
        }
        /// <summary>
        /// The list of train IDs.
        /// </summary>
        public string[] TrainIDs
        {
            get;
            protected set;
        }
    }
}
