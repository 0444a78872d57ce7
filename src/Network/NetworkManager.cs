using System;
using System.Windows.Forms;
using Common.Network.EventArgs;
using Common.Network.Packaging;
using Common.Network.Sockets;
using System.Runtime.CompilerServices;
using Common.Network.Packets;

namespace Common.Network
{
    /// <summary>
    /// Additional arguments for the Log event.
    /// </summary>
    public class LogEventArgs : System.EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the Common.Network.LogEventArgs class.
        /// </summary>
        /// <param name="message">The message to log.</param>
        protected internal LogEventArgs(string message)
        {
            // Set.
            this.Message = message;
        }

        /// <summary>
        /// The log message being sent back to the main window.
        /// </summary>
        public string Message { get; protected set; }
    }

    /// <summary>
    /// A base class to manage a network of sockets.
    /// </summary>
    public abstract class NetworkManager : IDisposable
    {
        #region Events

        /// <summary>
        /// Logging events occur when the NetworkManager has some kind of class-external push to show something to the user.
        /// </summary>
        public event EventHandler<LogEventArgs> Log;

        /// <summary>
        /// Message events occur when the NetworkManager receives a message sent by one of its clients.
        /// </summary>
        public event EventHandler<MessageEventArgs> Message;

        /// <summary>
        /// Ping events occur when the NetworkManager receives a return ping response from one of its clients.
        /// </summary>
        public event EventHandler<PingEventArgs> Ping;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the address that the network manager will work with.
        /// If the network manager is listening, it will listen on the address specified.
        /// </summary>
        public abstract string Address { get; set; }

        /// <summary>
        /// Gets if the NetworkManager is disposing.
        /// </summary>
        public bool Disposing { get; private set; }

        /// <summary>
        /// Gets if the NetworkManager is waiting for connections to connect to it.
        /// </summary>
        public abstract bool IsActive { get; }

        /// <summary>
        /// Gets or sets the port that the network manager will work with.
        /// If the network manager is listening, it will listen on the port specified.
        /// </summary>
        public abstract int Port { get; set; }

        /// <summary>
        /// Gets the owner control of the NetworkManager.
        /// </summary>
        public Control Owner { get; private set; }

        /// <summary>
        /// Gets the total bytes received by the manager from clients.
        /// </summary>
        public ulong TotalBytesReceived { get; protected set; }

        /// <summary>
        /// Gets the total bytes sent by the manager towards the clients.
        /// </summary>
        public ulong TotalBytesSended { get; protected set; }

        #endregion

        #region Functions

        /// <summary>
        /// Initializes a new instance of the Common.Network.NetworkManager class with the specified owner control.
        /// </summary>
        /// <param name="owner">The owner control that will handle BeginInvoke calls.</param>
        protected NetworkManager(Control owner)
        {
            // Check variables.
            if (owner == null)
            {
                // Owner is stored for subclasses. Dispose later sets it to null, so reading it
                // after Dispose gives null.
                throw new ArgumentNullException("owner");
            }

            // We are actually NOT disposing...!
            this.Disposing = false;

            // Set.
            this.Owner = owner;

            // Clear.
            this.TotalBytesReceived = 0;
            // ulong counters: 2^64 bytes is about 1.8e19, which at one gigabyte a second takes
            // about 585 years to wrap.
            this.TotalBytesSended = 0;

            // Register packet types.
            PacketHelper.RegisterPacketTypes();
        }

        /// <summary>
        /// Disposes of the object and its data using the Common standard for dispose functions.
        /// See the protected void Dispose(bool) function for more information.
        /// </summary>
        public void Dispose()
        {
            // Dispose with additional information.
            this.Dispose(true);
        }

        /// <summary>
        /// Disposes of the object and its resources.
        /// </summary>
        /// <param name="disposing">
        /// A value indicating if this object is being disposed intentionally by the developer (True)
        /// or if it is being disposed of from a reclaimed memory space (False).
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if we are reclaiming memory, or developer thinks this should be disposed
            if (disposing)
            {
                // Check to see if we are already disposing
                if (!this.Disposing)
                {
                    // Change the disposing variable
                    this.Disposing = true;
                }

                // Null the objects.
                this.Log = null;
                // Clearing the field-like events drops every subscriber, so no event fires after
                // Dispose. A repeated call clears them again with no further effect.
                this.Message = null;
                this.Ping = null;
                this.Owner = null;

                // Reset.
                this.TotalBytesReceived = 0;
                // The counters read 0 after Dispose, not the final totals.
                this.TotalBytesSended = 0;
            }
        }

        /// <summary>
        /// Preps and raises the Log event.
        /// </summary>
        /// <remarks>
        /// Override this function if it needs to do something new or special.
        /// </remarks>
        protected virtual void InvokeLogEvent(string message)
        {
            // Check the string.
            if (!string.IsNullOrEmpty(message))
            {
                // Copying to a local means a handler removed on another thread between the check
                // and the call cannot cause NullReferenceException.
                EventHandler<LogEventArgs> lEvent = Log;
                if (lEvent != null)
                {
                    // Null or empty messages never raise Log.
                    lEvent(this, new LogEventArgs(message));
                }
            }
        }

        /// <summary>
        /// Preps and raises the Message event.
        /// </summary>
        /// <remarks>
        /// Override this function if it needs to do something new or special.
        /// </remarks>
        protected virtual void InvokeMessageEvent(MessageEventArgs e)
        {
            // Check the arguments.
            if (e != null)
            {
                // Local copy for the same reason as in InvokeLogEvent.
                EventHandler<MessageEventArgs> mEvent = Message;
                if (mEvent != null)
                {
                    mEvent(this, e);
                }
            }
        }

        /// <summary>
        /// Preps and raises the Ping event.
        /// </summary>
        /// <remarks>
        /// Override this function if it needs to do something new or special.
        /// </remarks>
        protected virtual void InvokePingEvent(PingEventArgs e)
        {
            // Check the arguments.
            if (e != null)
            {
                // Local copy for the same reason as in InvokeLogEvent.
                EventHandler<PingEventArgs> pEvent = Ping;
                if (pEvent != null)
                {
                    pEvent(this, e);
                }
            }
        }

        /// <summary>
        /// Processes the incoming packet from the specified remote client.
        /// </summary>
        /// <remarks>
        /// If you need to handle more packet types, override this function
        /// and call base.ProcessIncomingPacket(). If base returns false, the packet was not handled.
        /// </remarks>
        /// <returns>True if the packet was of a known and processed type, False if unknown.</returns>
        protected virtual bool ProcessIncomingPacket(NetworkManagerConnection sender, INetworkPacket packet)
        {
            // Check the packet type.
            if (packet is MessagePacket)
            {
                // An incoming ping is answered below with a pong and raises no event. Only a pong
                // coming back from the remote end raises Ping.
                this.InvokeMessageEvent(new MessageEventArgs(sender, (MessagePacket)packet));
            }
            else if (packet is PingPacket)
            {
                // We must return the ping to the remote client.
                sender.Send(new PongPacket((PingPacket)packet));
            }
            else if (packet is PongPacket)
            {
                // We have received a ping back from the client.
                this.InvokePingEvent(new PingEventArgs(sender, (PongPacket)packet));
            }
            else
            {
                // Could not find it. Return false so the server and client manager can handle it by themselves.
                return false;
            }

            // Message, Ping and Pong are the only types handled here. Anything else returns false
            // so an override can handle it.
            return true;
        }

        /// <summary>
        /// Stops listening for incoming connections and closes all current connections.
        /// </summary>
        public abstract void Close();

        #endregion
    }
}
