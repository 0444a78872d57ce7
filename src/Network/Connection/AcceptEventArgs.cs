namespace Common.Network.Connection
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using Common.IO;
    using Common.Network.Packaging;

    /// <summary>
    /// The outcome of an accept: the incoming socket, which a handler takes with Accept or turns
    /// away with Refuse. A socket that nobody takes is closed when the args are disposed.
    /// </summary>
    public class AcceptEventArgs : ErrorEventArgs, IDisposable
    {
        private Socket soSocket;
        private Boolean bHandled;

        internal AcceptEventArgs(AsyncNetworkState state)
            : base(state)
        {
            this.soSocket = state.IncomingHandle;
            this.RemoteAddress = String.Empty;
            if (this.soSocket != null)
            {
                try
                {
                    this.RemoteAddress = ((IPEndPoint)this.soSocket.RemoteEndPoint).Address.ToString();
                }
                catch (Exception)
                {
                }
            }
        }

        public Boolean CanAccept
        {
            get { return this.soSocket != null && !this.bHandled; }
        }

        /// <summary>
        /// Gets the address of the remote end, also after Refuse closed the socket.
        /// </summary>
        public String RemoteAddress { get; private set; }

        /// <summary>
        /// Hands the incoming socket over to the caller.
        /// </summary>
        public Socket Accept()
        {
            this.bHandled = true;
            return this.soSocket;
        }

        /// <summary>
        /// Sends the packet (framed as TCPPacketConnection frames it) and closes the incoming socket.
        /// </summary>
        public void Refuse(INetworkPacket packet)
        {
            Socket s = this.soSocket;
            if (s == null)
            {
                return;
            }
            this.bHandled = true;
            this.soSocket = null;
            try
            {
                if (packet != null)
                {
                    using (StreamHelper stream = new StreamHelper())
                    {
                        byte[] buffer = PacketHelper.Serialize(packet);
                        stream.Write(buffer.Length);
                        stream.Write(buffer);
                        s.Send(stream.ToArray());
                    }
                }
                s.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            s.Close();
        }

        void IDisposable.Dispose()
        {
            if (!this.bHandled && this.soSocket != null)
            {
                this.soSocket.Close();
            }
            this.bHandled = true;
            this.soSocket = null;
        }
    }
}
