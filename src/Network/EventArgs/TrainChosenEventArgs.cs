using System.Net.Sockets;

namespace Common.Network.EventArgs
{
    /// <summary>
    /// Arguments for the train chosen event.
    /// </summary>
    public class TrainChosenEventArgs : SpecialNetworkEventArgs
    {
        /// <summary>
        /// Both values are copied from the packet at construction. Guid is kept as text and is not
        /// parsed or checked here.
        /// </summary>
        internal TrainChosenEventArgs(NetworkManagerConnection sender, Packets.TrainChosenPacket packet) : base(sender)
        {
            // Set.
            this.ButtonID = packet.ButtonID;
            this.Guid = packet.Guid;
        }

        /// <summary>
        /// The button ID (unique string, trackid + buttontype)
        /// </summary>
        public string ButtonID
        {
            get;
            protected set;
        }
        /// <summary>
        /// The GUID of the chosen train.
        /// </summary>
        public string Guid
        {
            get;
            protected set;
        }
    }
}
