using System.Windows;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using Common.Debug;
using Common.Network.Broadcast;
using IxrefenSocketErrorEventArgs = Common.Network.Sockets.IxrefenSocketErrorEventArgs;

namespace Common.Network
{
    /// <summary>
    /// An image data transmitter class.
    /// </summary>
    public class ImageTransmitter
    {
        #region ToSendItem subclass
        /// <summary>
        /// An item to be transmitted.
        /// </summary>
        private class ToSendItem
        {
            private Image image;
            private string identifier;

            /// <summary>
            /// Gets or sets the image of this item.
            /// </summary>
            public Image Image
            {
                get { return image; }
                set { image = value; }
            }
            /// <summary>
            /// Gets or sets the identifier of this item.
            /// </summary>
            public string Identifier
            {
                get { return identifier; }
                set { identifier = value; }
            }

            public ToSendItem(Image image, string identifier)
            {
                Image = image;
                Identifier = identifier;
            }
        }
        #endregion

        /// <summary>
        /// Images wait here in arrival order. At most one is in flight at a time, guarded by
        /// Sending.
        /// </summary>
        private Queue<ToSendItem> pipe;
        private IxrefenBinaryFormattedSocket socket;
        private string targetAddress;
        private int port;
        private DebugConsole logger;
        /// <summary>
        /// True from dequeuing an item until OnDataSended, OnError or a non-Connected state clears
        /// it, so a second send cannot start while one is in flight.
        /// </summary>
        private bool sending = false;

        /// <summary>
        /// Created on first use, so Send and WaitingToSend work before anything has been queued.
        /// </summary>
        private Queue<ToSendItem> Pipe
        {
            get
            {
                if (pipe == null)
                {
                    pipe = new Queue<ToSendItem>();
                }
                return pipe;
            }
        }

        /// <summary>
        /// Gets or sets the current target IP address.
        /// </summary>
        public string TargetAddress
        {
            get { return targetAddress; }
            set { targetAddress = value; }
        }
        /// <summary>
        /// Gets or sets the current port.
        /// </summary>
        public int Port
        {
            get { return port; }
            set { port = value; }
        }
        private DebugConsole Logger
        {
            get { return logger; }
            set { logger = value; }
        }

        /// <summary>
        /// Only builds the socket and hooks its events. No connection is made until Connect is
        /// called.
        /// </summary>
        public ImageTransmitter(Control owner, string targetAddress, int port, DebugConsole logger)
        {
            TargetAddress = targetAddress;
            Port = port;
            Logger = logger;

            Log("Preparing to connect to " + targetAddress + ":" + port.ToString() + "...");

            socket = new IxrefenBinaryFormattedSocket(owner);

            // Register the events.
            socket.OnError += new IxrefenSocket.Error(socket_OnError);
            socket.OnSessionConnected += new IxrefenSocket.SessionConnected(socket_OnSessionConnected);
            socket.OnSessionClosed += new IxrefenSocket.SessionClosed(socket_OnSessionClosed);
            socket.OnStateChanged += new IxrefenSocket.StateChanged(socket_OnStateChanged);
            // Each completed send raises this event, which starts the next queued item.
            socket.OnDataSended += new IxrefenSocket.DataSended(socket_OnDataSended);
        }

        /// <summary>
        /// Prints a message to the local debug console.
        /// </summary>
        /// <param name="message"></param>
        private void Log(string message)
        {
            if (Logger != null)
            {
                Logger.Write(message, Severity.Information);
            }
        }

        /// <summary>
        /// <para>Starts the transmitter.</para>
        /// </summary>
        public void Connect()
        {
            socket.Connect(TargetAddress, Port);
        }

        /// <summary>
        /// <para>Gets a value indicating whether the transmitter is connected.</para>
        /// </summary>
        public bool Connected
        {
            get { return socket.IsConnected; }
        }

        /// <summary>
        /// <para>Gets or sets a value indicating whether the transmitter is currently sending an image.</para>
        /// </summary>
        public bool Sending
        {
            get { return sending; }
            set { sending = value; }
        }

        /// <summary>
        /// <para>Sends the specified image along with the identifier stored in its tag.</para>
        /// </summary>
        public void Send(Image image)
        {
            // image.Tag must hold a string or null; any other type throws InvalidCastException
            // before anything is queued. The image is disposed once sent, so callers must not use
            // it afterwards.
            Pipe.Enqueue(new ToSendItem(image, (string)image.Tag));

            // The item is always enqueued first, so an image passed while busy or disconnected
            // waits for OnDataSended or the next Connected state.
            if (!Sending && WaitingToSend && Connected)
            {
                Sending = true;
                ToSendItem currSend = Pipe.Dequeue();
                object[] data = new object[2] { currSend.Identifier, currSend.Image };
                socket.SendSerialized(data);
                currSend.Image.Dispose();
            }
        }

        /// <summary>
        /// <para>Gets a value indicating whether this socket is waiting to send more data.</para>
        /// </summary>
        public bool WaitingToSend
        {
            get { return Pipe.Count > 0; }
        }

        /// <summary>
        /// <para>Sends a kill signal to the remote end.</para>
        /// </summary>
        public void Kill(string identifier)
        {
            // Sent as a bare string, not the two-element [identifier, image] array used for
            // images. It is not queued, so it goes out even while an image is in flight.
            socket.SendSerialized(identifier);
        }

        /// <summary>
        /// <para>Terminates the connection to the remote app image visualizer.</para>
        /// </summary>
        public void Close()
        {
            socket.Close();
        }

        /// <summary>
        /// <para>The state of the remote end changed.</para>
        /// </summary>
        void socket_OnStateChanged(object sender, IxrefenSocketStateChangedEventArgs e)
        {
            // Reaching Connected sends the first waiting image, and the rest follow one by one
            // through OnDataSended.
            if (e.NewState == IxrefenSocketState.Connected)
            {
                if (!Sending && WaitingToSend && Connected)
                {
                    Sending = true;
                    ToSendItem currSend = Pipe.Dequeue();
                    object[] data = new object[2] { currSend.Identifier, currSend.Image };
                    socket.SendSerialized(data);
                    currSend.Image.Dispose();
                }
            }
            else
            {
                // Any other state clears Sending so the queue restarts on the next Connected. An
                // item already dequeued is not put back.
                Sending = false;
            }

            Log("Connection state to " + targetAddress + ":" + port.ToString() +
                " was " + e.OldState.ToString() + " and is now " + e.NewState.ToString());
        }

        /// <summary>
        /// <para>The remote session was closed.</para>
        /// </summary>
        void socket_OnSessionClosed(object sender, IxrefenSocketErrorEventArgs e)
        {
            Log("Connect to " + targetAddress + ":" + port.ToString() + ".");
        }

        /// <summary>
        /// <para>The remote socket connected.</para>
        /// </summary>
        void socket_OnSessionConnected(object sender, IxrefenSocketErrorEventArgs e)
        {
            Log("Connect to " + targetAddress + ":" + port.ToString() + ".");
        }

        /// <summary>
        /// <para>Error event for the remote socket.</para>
        /// </summary>
        void socket_OnError(object sender, IxrefenSocketErrorEventArgs e)
        {
            // Clears Sending so the next Connected state can resume the queue.
            Sending = false;
            Log("Message regarding connection to " + targetAddress + ":" + port.ToString() + ": " + e.ToString());
        }

        /// <summary>
        /// <para>Called if data was sended sucessfully.</para>
        /// <para>Checks if there is still data remaining to be sent - if yes, then sends it.</para>
        /// </summary>
        void socket_OnDataSended(object sender, IxrefenSocketErrorEventArgs e)
        {
            // Cleared first so the check below sees an idle sender. Connected is not checked here,
            // so the next item goes straight to the socket.
            Sending = false;
            if (WaitingToSend)
            {
                Sending = true;
                ToSendItem currSend = Pipe.Dequeue();
                object[] data = new object[2] { currSend.Identifier, currSend.Image };
                socket.SendSerialized(data);
                currSend.Image.Dispose();
            }
        }
    }
}
