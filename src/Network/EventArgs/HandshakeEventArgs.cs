/*
 * Shows the server's app name and version, from the packet, to a handler. The handler then fills
 * in the app name, username, password and version to send back, or calls Abort. All of these start
 * as empty strings, and IsAborted starts as false.
 */
using System;
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    public class HandshakeEventArgs : NetworkEventArgs
    {
        private HandshakeClientPacket hcPacket;
        internal HandshakeEventArgs(NetworkManagerConnection sender, HandshakeClientPacket packet)
            : base(sender)
        {
            this.AppName = string.Empty;
            this.IsAborted = false;
            this.Password = string.Empty;
            this.Username = string.Empty;
            this.Version = string.Empty;
            this.hcPacket = packet;
        }


        public void Abort()
        {
            this.IsAborted = true;
        }
        public string AppName { get; set; }
        public bool IsAborted { get; protected set; }
        public string Password { get; set; }
        /// <summary>
        /// These two read the stored packet; the settable properties are separate values for the
        /// reply.
        /// </summary>
        public string ServerAppName { get { return this.hcPacket.AppName; } }
        public string ServerVersion { get { return this.hcPacket.Version; } }
        public string Username { get; set; }
        public string Version { get; set; }
    }
}
