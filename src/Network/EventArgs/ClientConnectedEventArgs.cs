/*
 * Raised when a client connects; it exposes the client's username and lets a handler refuse the
 * connection.
 */
using System;

namespace Common.Network.EventArgs
{
    public class ClientConnectedEventArgs
        : NetworkEventArgs
    {
        internal ClientConnectedEventArgs(NetworkManagerConnection client)
            :base(client)
        {
        }


        public string ClientName { get { return this.Connection.Username; } }

        /// <summary>
        /// Refusing closes the connection at once; it does nothing if there is no connection.
        /// </summary>
        public void Refuse()
        {
            if( this.Connection != null )
                this.Connection.Close();
        }
    }
}
