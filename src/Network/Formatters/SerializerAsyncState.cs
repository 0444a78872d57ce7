using System;
using System.Threading;

namespace Common.Network.Formatters
{
    /// <summary>
    /// A class representing a serializer async state.
    /// </summary>
    internal class SerializerAsyncState: ISerializerAsyncState
    {
        /// <summary>
        /// Fixed by the constructor used. Overload choice follows the argument's compile-time type:
        /// a byte[] variable selects the deserialize constructor, but the same bytes held in an
        /// object variable select the serialize one.
        /// </summary>
        private bool bSerializing;

        private byte[] byBuffer;

        private object objData;

        private object objState;

        private SerializerCallback scCallback;

        /// <summary>
        /// A class representing a serializer async state.
        /// </summary>
        public SerializerAsyncState(byte[] buffer, SerializerCallback callback, object state)
        {
            // Set deserializing.
            this.bSerializing = false;
            // Deserialize state: Buffer holds the input, and Data starts null until EndDeserialize
            // fills it.
            this.byBuffer = buffer;
            this.objData = null;
            this.objState = state;
            this.scCallback = callback;
        }
        /// <summary>
        /// A class representing a serializer async state.
        /// </summary>
        public SerializerAsyncState(object data, SerializerCallback callback, object state)
        {
            // Set serializing.
            this.bSerializing = true;
            // Serialize state: Data holds the input, and Buffer starts null until EndSerialize
            // fills it.
            this.byBuffer = null;
            this.objData = data;
            this.objState = state;
            this.scCallback = callback;
        }

        /// <summary>
        /// Gets the user-defined object associated with the state.
        /// </summary>
        public object AsyncState
        {
            get { return this.objState; }
        }
        /// <summary>
        /// Gets or Sets the byte array buffer.
        /// *IF* we are serializing, than set the value. Otherwise, return data.
        /// </summary>
        public byte[] Buffer
        {
            get { return this.byBuffer; }
            // Public setter so the End methods can store their result on the state.
            set { this.byBuffer = value; }
        }
        /// <summary>
        /// Gets the callback function associated with the class.
        /// </summary>
        public SerializerCallback Callback
        {
            get { return this.scCallback; }
        }
        /// <summary>
        /// Gets or Sets the object.
        /// *IF* we are serializing, than set the value. Otherwise, return data.
        /// </summary>
        public object Data
        {
            get { return this.objData; }
            set { this.objData = value; }
        }
        /// <summary>
        /// Gets if we are serializing.
        /// </summary>
        public bool Serializing
        {
            get { return this.bSerializing; }
        }

        /// <summary>
        /// Starts the thread for this serialization state.
        /// </summary>
        public void StartThread()
        {
            // Create the thread.
            ThreadPool.QueueUserWorkItem(this.WorkerThread, this);
        }

        /// <summary>
        /// The actual delegate function being called by the thread process.
        /// </summary>
        /// <param name="state">The async state.</param>
        protected void WorkerThread(object state)
        {
            // Convert the state into a SerializerAsyncState class.
            SerializerAsyncState st = state as SerializerAsyncState;

            // Call the callback.
            st.Callback(st);
        }
    }
}
