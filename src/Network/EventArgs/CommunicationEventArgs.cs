/*
 * Carries one communication item from a packet. It derives from NetworkEventArgs, so it gives no
 * Client or Username.
 */
using static Common.Multiplayer.MPTypes;
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    public class CommunicationEventArgs : NetworkEventArgs
    {
        internal CommunicationEventArgs(NetworkManagerConnection client, CommunicationPacket packet)
            : base(client)
        {
            this.CommunicationItem = packet.CommunicationItem;
        }


        public Communication CommunicationItem { get; protected set; }
    }
}
