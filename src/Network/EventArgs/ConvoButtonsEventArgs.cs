/*
 * Carries a button list and an Empty flag from a buttons packet.
 */
using System.Collections.Generic;
using static Common.Multiplayer.MPTypes;
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    public class ConvoButtonsEventArgs : SpecialNetworkEventArgs
    {
        internal ConvoButtonsEventArgs(NetworkManagerConnection sender, ConvoButtonsPacket packet)
            : base(sender)
        {
            this.Buttons = packet.Buttons;
            // Copied from the packet separately from Buttons, rather than worked out from the
            // list.
            this.Empty = packet.Empty;
        }


        public List<ConvoButton> Buttons { get; protected set; }
        public bool Empty { get; protected set; }
    }
}
