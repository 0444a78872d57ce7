using System;
using System.Threading;
using Common.Network.Packets;
using Common.Network.Sockets;

namespace Common.Network
{
    /// <summary>
    /// A class representing an asynchronous send or receive state.
    /// </summary>
    internal class AsyncSendReceiveState : IAsyncSendReceiveState
    {
        /// <summary>
        /// Invoked once on a thread pool thread by StartThread, and it receives this same state
        /// object as its argument.
        /// </summary>
        private AsyncSendReceiveCallback asrCallback;

        private byte[] byBuffer;

        private IxrefenSocket[] skClients;

        private Packet ptPacket;

        private object oState;

        /// <summary>
        /// Creates a send state for the specified clients and packet.
        /// </summary>
        public AsyncSendReceiveState(IxrefenSocket[] clients, Packet packet, AsyncSendReceiveCallback callback, object state)
        {
            // Set.
            this.asrCallback = callback;
            // A send state leaves Buffer null.
            this.skClients = clients;
            this.ptPacket = packet;
            this.oState = state;
        }
        /// <summary>
        /// Creates a receive state for the specified buffer.
        /// </summary>
        public AsyncSendReceiveState(byte[] buffer, AsyncSendReceiveCallback callback, object state)
        {
            // Set.
            this.asrCallback = callback;
            // A receive state leaves Clients and Packet null, so read only the members the chosen
            // constructor set.
            this.byBuffer = buffer;
            this.oState = state;
        }

        /// <summary>
        /// Gets the user-defined object associated with the state.
        /// </summary>
        public object AsyncState
        {
            // Passed through untouched from the constructor, and may be null.
            get { return this.oState; }
        }
        /// <summary>
        /// Gets the byte array buffer.
        /// </summary>
        public byte[] Buffer
        {
            get { return this.byBuffer; }
        }
        /// <summary>
        /// Gets the callback function associated with the class.
        /// </summary>
        public AsyncSendReceiveCallback Callback
        {
            get { return this.asrCallback; }
        }
        /// <summary>
        /// Gets the clients associated with the state.
        /// </summary>
        public IxrefenSocket[] Clients
        {
            get { return this.skClients; }
        }
        /// <summary>
        /// Gets the packet associated with the state.
        /// </summary>
        public Packet Packet
        {
            get { return this.ptPacket; }
        }

        /// <summary>
        /// Starts the thread for this state.
        /// </summary>
        public void StartThread()
        {
            // Queue the work item.
            ThreadPool.QueueUserWorkItem(this.WorkerThread, this);
        }

        /// <summary>
        /// The actual delegate function being called by the thread process.
        /// </summary>
        /// <param name="state">The async state.</param>
        protected void WorkerThread(object state)
        {
            // Convert the state into an AsyncSendReceiveState class.
            AsyncSendReceiveState st = state as AsyncSendReceiveState;

            // Call the callback.
            st.asrCallback(st);
        }
    }
}
