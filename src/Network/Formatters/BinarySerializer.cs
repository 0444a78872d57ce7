using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

namespace Common.Network.Formatters
{
    /// <summary>
    /// A class that can Serialize and Deserialize an object, filled with data or empty, respectively for each action.
    /// </summary>
    internal class BinarySerializer : IDisposable
    {
        /// <summary>
        /// Set once by Dispose and never cleared. After that every Serialize or Deserialize call,
        /// including those reached through the End methods, throws ObjectDisposedException.
        /// </summary>
        private bool bDisposing;

        private BinaryFormatter bfSerializer;

        /// <summary>
        /// One stream is shared by every call. The lock keeps two calls from writing into it at
        /// once, and each call empties it again in its finally block.
        /// </summary>
        private MemoryStream msData;

        /// <summary>
        /// Initializes a new instance of the Common.Network.Formatters.BinarySerializer class.
        /// </summary>
        public BinarySerializer()
        {
            // Create the serializer; it reads only the types the messages carry.
            this.bfSerializer = new BinaryFormatter();
            this.bfSerializer.Binder = new NetworkTypeBinder();
            // 1023 is only the starting capacity; the stream grows when a larger object is
            // written.
            this.msData = new MemoryStream(1023);
        }

        /// <summary>
        /// Starts an asynchronous deserialization of data.
        /// </summary>
        /// <param name="buffer">The buffer to deserialize.</param>
        /// <param name="callback">The callback function to invoke when the deserialization is complete.</param>
        /// <param name="state">The asynchronous state.</param>
        public void BeginDeserialize(byte[] buffer, SerializerCallback callback, object state)
        {
            // Check for disposal.
            if (this.Disposing)
            {
                // It is disposing, throw an exception.
                throw new ObjectDisposedException(this.GetType().Name);
            }

            // Ensure that the buffer is valid.
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            // Ensure that the callback is valid.
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            // Create the asynchronous state.
            SerializerAsyncState sasState = new SerializerAsyncState(buffer, callback, state);

            // Start the thread.
            sasState.StartThread();
        }

        /// <summary>
        /// Starts an asynchronous serialization of data.
        /// </summary>
        /// <param name="dataobject">The object to serialize.</param>
        /// <param name="callback">The callback function to invoke when the serialization is complete.</param>
        /// <param name="state">The asynchronous state.</param>
        public void BeginSerialize(object dataobject, SerializerCallback callback, object state)
        {
            // Check for disposal.
            if (this.Disposing)
            {
                // It is disposing, throw an exception.
                throw new ObjectDisposedException(this.GetType().Name);
            }

            // Ensure that the dataobject is valid.
            if (dataobject == null)
            {
                throw new ArgumentNullException("dataobject");
            }
            // Ensure that the callback is valid.
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            // Create the asynchronous state.
            SerializerAsyncState sasState = new SerializerAsyncState(dataobject, callback, state);

            // Start the thread.
            sasState.StartThread();
        }

        /// <summary>
        /// Deserializes the specified buffer.
        /// </summary>
        /// <param name="buffer">The data passed to the binary deserializer.</param>
        /// <returns></returns>
        public object Deserialize(byte[] buffer)
        {
            // Check for disposal.
            if (this.Disposing)
            {
                // It is disposing, throw an exception.
                throw new ObjectDisposedException(this.GetType().Name);
            }

            // Create the return variable.
            object result = null;

            // A null or empty buffer skips the formatter and returns null, the same as a failed
            // read.
            if (buffer != null && buffer.Length > 0)
            {
                // Lock the object.
                lock (this)
                {
                    // Any exception from the formatter is discarded, so null is the only sign that
                    // the bytes could not be read.
                    try
                    {
                        // Write the buffer to the memory stream.
                        msData.Write(buffer, 0, buffer.Length);
                        // Seek to the beginning of the memory stream.
                        msData.Seek(0, SeekOrigin.Begin);
                        // Deserialize data.
                        result = bfSerializer.Deserialize(msData);
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // Check to see if we wrote anything - if we did...
                        if (msData.Length > 0)
                        {
                            // Reset the memory stream.
                            msData.SetLength(0);
                        }
                    }
                }
            }

            // Null when the buffer was null or empty, or when it could not be read.
            return result;
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        public void Dispose()
        {
            // A second call finds the flag already set and does nothing.
            if (!this.bDisposing)
            {
                // Lock the object.
                lock (this)
                {
                    // Set the disposing variable.
                    this.bDisposing = true;
                    // Dispose the memory stream.
                    this.msData.Dispose();
                    // Null the serializer.
                    this.bfSerializer = null;
                }
            }
        }

        /// <summary>
        /// Ends the asynchronous deserialization process after the callback has been invoked.
        /// </summary>
        /// <param name="state">The state sent from the callback.</param>
        /// <returns></returns>
        public object EndDeserialize(ISerializerAsyncState state)
        {
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            // Pass the state object the callback received; only states built by BeginSerialize or
            // BeginDeserialize carry the Serializing flag read below.
            SerializerAsyncState sasState = state as SerializerAsyncState;

            // A state from BeginSerialize holds an object rather than bytes, so it must be
            // finished with EndSerialize.
            if (sasState.Serializing)
            {
                throw new Exception("After BeginSerialize was called, the EndSerialize function must be called in the callback!");
            }

            // The real work runs here, inside the callback on the pool thread; Begin only queued
            // it. The result is also stored on the state's Data.
            sasState.Data = this.Deserialize(sasState.Buffer);

            return sasState.Data;
        }

        /// <summary>
        /// Ends the asynchronous serialization process after the callback has been invoked.
        /// </summary>
        /// <param name="state">The state sent from the callback.</param>
        /// <returns></returns>
        public byte[] EndSerialize(ISerializerAsyncState state)
        {
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            SerializerAsyncState sasState = state as SerializerAsyncState;

            if (sasState.Serializing)
            {
                // As with EndDeserialize, serialization runs here inside the callback, and the
                // bytes are stored back on the state's Buffer.
                sasState.Buffer = this.Serialize(sasState.Data);
            }
            else
            {
                throw new Exception("After BeginDeserialize was called, the EndDeserialize function must be called in the callback!");
            }

            return sasState.Buffer;
        }

        /// <summary>
        /// Gets if the object has disposed or is in the middle of disposing.
        /// </summary>
        public bool Disposing { get { return this.bDisposing; } }

        /// <summary>
        /// Serializes an object.
        /// </summary>
        /// <param name="objData">The object to serialize.</param>
        /// <returns></returns>
        public byte[] Serialize(object objData)
        {
            // Check for disposal.
            if (this.Disposing)
            {
                // It is disposing, throw an exception.
                throw new ObjectDisposedException(this.GetType().Name);
            }

            // Create the return variable.
            byte[] result = null;

            // A null object returns null without touching the shared stream.
            if (objData != null)
            {
                // Lock the object.
                lock (this)
                {
                    // A failure is rethrown as a plain Exception carrying only the message, so
                    // callers cannot catch by the original exception type.
                    try
                    {
                        // Serialize the object data.
                        this.bfSerializer.Serialize(msData, objData);
                        // Seek to the beginning of the memory stream.
                        msData.Seek(0, SeekOrigin.Begin);
                        // Write the buffer to the array.
                        result = msData.ToArray();
                    }
                    catch (Exception ex)
                    {
                        // Throw an exception.
                        throw new Exception(ex.Message);
                    }
                    finally
                    {
                        // Check to see if we wrote anything - if we did...
                        if (msData.Length > 0)
                        {
                            // Reset the memory stream.
                            msData.SetLength(0);
                        }
                    }
                }
            }

            // Null only when objData was null.
            return result;
        }
    }
}
