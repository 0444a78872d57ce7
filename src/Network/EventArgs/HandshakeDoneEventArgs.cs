/*
 * Signals that the handshake with a connection has finished; it carries no data beyond the
 * connection.
 */
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    public class HandshakeDoneEventArgs : SpecialNetworkEventArgs
    {
        internal HandshakeDoneEventArgs(NetworkManagerConnection client)
            : base(client)
        {
        }
    }
}
