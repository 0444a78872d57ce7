/*
 * Base args holding the connection that raised an event, with safe reads of its address and port.
 */
using System;

namespace Common.Network.EventArgs
{
    public class NetworkEventArgs
        : System.EventArgs
    {
        internal NetworkEventArgs(NetworkManagerConnection client)
        {
            this.Connection = client;
        }


        /// <summary>
        /// Returns an empty string when there is no connection, so reading this does not throw.
        /// </summary>
        public string Address
        {
            get
            {
                if (this.Connection != null)
                    return this.Connection.Address;
                return string.Empty;
            }
        }
        /// <summary>
        /// Only subclasses can reach the connection; SpecialNetworkEventArgs exposes it as Client.
        /// </summary>
        protected NetworkManagerConnection Connection { get; private set; }
        /// <summary>
        /// Returns 0 when there is no connection.
        /// </summary>
        public int Port
        {
            get
            {
                if (this.Connection != null)
                    return this.Connection.Port;
                return 0;
            }
        }
    }
}
