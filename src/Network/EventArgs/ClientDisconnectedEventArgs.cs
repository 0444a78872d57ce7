/*
 * Raised when a client disconnects; it reports the client's username and client type from the
 * connection.
 */
using System;

namespace Common.Network.EventArgs
{
    public class ClientDisconnectedEventArgs
        : NetworkEventArgs
    {
        internal ClientDisconnectedEventArgs(NetworkManagerConnection client)
            : base(client)
        {
        }


        public string ClientName { get { return this.Connection.Username; } }

        /// <summary>
        /// Read from the live connection object, so it is whatever that connection holds when the
        /// property is read.
        /// </summary>
        public ClientTypes ClientTyp { get { return this.Connection.ClientType; } }
    }
}
