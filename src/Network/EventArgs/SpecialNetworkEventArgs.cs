/*
 * Adds the sending connection, its client type and its username to the base network args.
 */
using System;

namespace Common.Network.EventArgs
{
    public class SpecialNetworkEventArgs
    : NetworkEventArgs
    {
        internal SpecialNetworkEventArgs(NetworkManagerConnection client)
            : base(client)
        {
        }


        /// <summary>
        /// Unlike Address and Port, ClientType and Username read the connection without a null
        /// check.
        /// </summary>
        public NetworkManagerConnection Client { get { return this.Connection; } }

        public ClientTypes ClientType { get { return this.Connection.ClientType; } }

        public string Username { get { return this.Connection.Username; } }
    }
}
