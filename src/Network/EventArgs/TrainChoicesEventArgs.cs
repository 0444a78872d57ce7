using System;
using System.Net.Sockets;
using static Common.Multiplayer.MPTypes;

namespace Common.Network.EventArgs
{
    /// <summary>
    /// Arguments for the train choices event.
    /// </summary>
    public class TrainChoicesEventArgs : SpecialNetworkEventArgs
    {
        /// <summary>
        /// ButtonID is a string copy, while Choices keeps a reference to the packet's array.
        /// </summary>
        internal TrainChoicesEventArgs(NetworkManagerConnection sender, Packets.TrainChoicesPacket packet) : base(sender)
        {
            // Set.
            this.ButtonID = packet.ButtonID;
            // The same array instance the packet holds; editing an element here also edits the
            // packet.
            this.Choices = packet.Choices;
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
        /// The choices that the user has to choose through.
        /// </summary>
        public TrainChoice[] Choices
        {
            get;
            protected set;
        }
    }
}
