using System;
using System.Text;

using System.Security.Permissions;

namespace Common.Compression
{
    /// <summary>
    /// Provides a thread-safe object facility that  
    /// compresses a Stream or a byte[] buffer and 
    /// returns the result. Supports Asynchronous methods.
    /// </summary>
    public class Compressor : System.IDisposable
    {
        /// <summary>
        /// Set once by Dispose and never cleared; every public member checks it first.
        /// </summary>
        bool bDisposing;
        protected bool bWriteCompressedLength;
        /// <summary>
        /// The 5 coder-property bytes are written by default; the Decompressor expects them by
        /// default too, so both defaults must match.
        /// </summary>
        protected bool bWriteDecoderBytes = true;
        protected SevenZip.Compression.LZMA.Encoder LZMAEncoder;
        protected Properties LZMAProps;

        #region Constructors

        /// <summary>
        /// Initalize new compressor with default
        /// compression properties
        /// </summary>
        public Compressor()
        {
            LZMAEncoder = new SevenZip.Compression.LZMA.Encoder();
            LZMAProps = new Properties();
        }
        /// <summary>
        /// Constructor for Compressor. Constructs a new
        /// instance of a thread-safe object that compresses
        /// a Stream and returns the result.
        /// </summary>
        /// <param name="properties">Custom LZMAProperties</param>
        public Compressor(Properties properties)
        {
            if (properties == null)
                throw new System.ArgumentNullException("properties");

            LZMAEncoder = new SevenZip.Compression.LZMA.Encoder();
            LZMAProps = properties;
        }

        #endregion

        #region Asynchronous Methods

        /// <summary>
        /// Initializes an asynchronous compress operation.
        /// </summary>
        /// <param name="buffer">Buffer to be compressed</param>
        /// <param name="callback">The callback delegate. Must be specified.</param>
        /// <param name="state">An object containing state information for this request. Maybe null.</param>
        public void BeginCompress(byte[] buffer, DeCompressCallback callback, object state)
        {
            if (Disposing)
                throw new System.ObjectDisposedException(this.GetType().Name);

            if (buffer == null)
                throw new System.ArgumentNullException("buffer");

            if (callback == null)
                throw new System.ArgumentNullException("callback");

            // This only queues the callback; no compression happens until the callback calls
            // EndCompress.
            AsyncDeCompressState result = new AsyncDeCompressState(buffer, true, callback, state);

            result.StartThread();
        }
        /// <summary>
        /// Initializes an asynchronous compress operation.
        /// </summary>
        /// <param name="from">Stream from which to read</param>
        /// <param name="to">Stream where to store compressed data</param>
        /// <param name="callback">The callback delegate. Must be specified.</param>
        /// <param name="state">An object containing state information for this request. Maybe null.</param>
        public void BeginCompress(System.IO.Stream from, System.IO.Stream to, DeCompressCallback callback, object state)
        {
            if (Disposing)
                throw new System.ObjectDisposedException(this.GetType().Name);

            if (from == null)
                throw new System.ArgumentNullException("from");
            if (to == null)
                throw new System.ArgumentNullException("to");
            if (callback == null)
                throw new System.ArgumentNullException("callback");

            AsyncDeCompressState result = new AsyncDeCompressState(from, to, true, callback, state);

            result.StartThread();
        }

        #endregion

        #region Synchronous Methods

        /// <summary>
        /// Compress the provided buffer, returning a new buffer.
        /// </summary>
        /// <param name="buffer">To be compressed</param>
        /// <returns>Compressed buffer</returns>
        public byte[] Compress(byte[] buffer)
        {
            if (Disposing)
                throw new System.ObjectDisposedException(this.GetType().Name);
            if (buffer == null)
                throw new System.ArgumentNullException("buffer");
            // An empty buffer is rejected, which matches the Decompressor, since it refuses an
            // empty source.
            if (buffer.Length == 0)
                throw new System.ArgumentOutOfRangeException("buffer");

            byte[] ret = null;

            System.IO.MemoryStream FromMS = null;
            System.IO.MemoryStream ToMS = null;
            try
            {
                FromMS = new System.IO.MemoryStream(buffer);
                ToMS = new System.IO.MemoryStream();

                Compress(FromMS, ToMS);

                ret = ToMS.ToArray();
            }
            finally
            {
                if (FromMS != null)
                    FromMS.Close();
                if (ToMS != null)
                    ToMS.Close();
            }

            return ret;
        }
        /// <summary>
        /// Compress the provided stream, outputting to the other stream.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        public void Compress(System.IO.Stream from, System.IO.Stream to)
        {
            // The lock on this serialises use of the single encoder instance, so concurrent calls
            // cannot interleave their output.
            lock (this)
            {
                long basePos = -1;

                if (Disposing)
                    throw new System.ObjectDisposedException(this.GetType().Name);
                if (from == null)
                    throw new System.ArgumentNullException("from");
                if (to == null)
                    throw new System.ArgumentNullException("to");
                if (LZMAProps == null)
                    throw new System.NullReferenceException("LZMA Properties");

                // The properties are applied again on every call, so a change through the
                // Properties setter takes effect on the next compression.
                LZMAProps.Set(LZMAEncoder);

                if (bWriteDecoderBytes)
                    LZMAEncoder.WriteCoderProperties(to);

                // Writes the uncompressed length as 8 bytes in machine byte order. The
                // Decompressor reads it back as outSize, and it counts only the bytes from the
                // current position onward.
                WriteLong(to, (from.Length - from.Position));
                if (bWriteCompressedLength)
                {
                    // Reserves an 8-byte slot for the compressed length; its position is
                    // remembered so the slot can be filled after encoding. The target stream must
                    // therefore be seekable.
                    basePos = to.Position;
                    WriteLong(to, 0);
                }

                LZMAEncoder.Code(from, to, from.Length - from.Position, -1, null);

                if (basePos >= 0)
                {
                    long calcPos = to.Position;
                    to.Position = basePos;
                    // The compressed length counts the encoded bytes after the slot, up to the
                    // end of this call's output. For example, if the slot is at 13 and the output
                    // ends at 121, then 121-(13+8) = 100 is written.
                    WriteLong(to, calcPos - (basePos + 8));

                    // The write position is put back at the end of the output so further writes
                    // append after the compressed data.
                    to.Position = calcPos;
                }
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Dispose any used resources
        /// </summary>
        public void Dispose()
        {
            // The flag is checked before locking, so Dispose waits for a running Compress to
            // finish. After that the encoder is released and further calls throw.
            if (!bDisposing)
            {
                lock (this)
                {
                    bDisposing = true;

                    LZMAEncoder = null;
                    LZMAProps = null;
                }
            }
        }


        /// <summary>
        /// Check if object is disposing
        /// </summary>
        public bool Disposing
        {
            get
            {
                return bDisposing;
            }
        }
        #endregion

        #region End Methods
        /// <summary>
        /// Completes an asynchronous compress operation.
        /// </summary>
        /// <param name="state">Original userstate</param>
        public void EndCompress(IAsyncDeCompressState state)
        {
            if (Disposing)
                throw new System.ObjectDisposedException(this.GetType().Name);
            if (state == null)
                throw new System.ArgumentNullException("state");

            AsyncDeCompressState adc = state as AsyncDeCompressState;
            // Does the work synchronously on the calling thread. A state made by the Decompressor,
            // or a buffer state, does nothing here.
            if (adc.Compress && adc.From != null && adc.To != null)
                Compress(adc.From, adc.To);
        }
        /// <summary>
        /// Completes an asynchronous compress operation.
        /// </summary>
        /// <param name="state">Original userstate</param>
        /// <param name="buffer">Compressed buffer</param>
        /// <returns>Returns true if job was done</returns>
        public bool EndCompress(IAsyncDeCompressState state, out byte[] buffer)
        {
            if (Disposing)
                throw new System.ObjectDisposedException(this.GetType().Name);
            if (state == null)
                throw new System.ArgumentNullException("state");

            AsyncDeCompressState adc = state as AsyncDeCompressState;
            buffer = null;
            if (adc.Compress && adc.Buffer != null)
                buffer = Compress(adc.Buffer);

            // True only when the state was a buffer compress job; otherwise the out buffer stays
            // null.
            return buffer != null;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Get or Set _internal_ LZMA encoder properties.
        /// </summary>
        public Properties Properties
        {
            get
            {
                if (Disposing)
                    throw new System.ObjectDisposedException(this.GetType().Name);
                return LZMAProps;
            }
            set
            {
                lock (this)
                {
                    if (Disposing)
                        throw new System.ObjectDisposedException(this.GetType().Name);
                    LZMAProps = value;
                }
            }
        }

        /// <summary>
        /// Enable or Disable writing decoder bytes into destination stream
        /// </summary>
        public bool WriteDecoderBytes
        {
            get
            {
                if (Disposing)
                    throw new System.ObjectDisposedException(this.GetType().Name);
                return bWriteDecoderBytes;
            }
            set
            {
                lock (this)
                {
                    if (Disposing)
                        throw new System.ObjectDisposedException(this.GetType().Name);
                    bWriteDecoderBytes = value;
                }
            }
        }

        /// <summary>
        /// Enable or Disable writing compressed length into destination stream
        /// </summary>
        public bool WriteCompressedLength
        {
            get
            {
                if (Disposing)
                    throw new System.ObjectDisposedException(this.GetType().Name);
                return bWriteCompressedLength;
            }
            set
            {
                lock (this)
                {
                    if (Disposing)
                        throw new System.ObjectDisposedException(this.GetType().Name);
                    bWriteCompressedLength = value;
                }
            }
        }
        #endregion

        /// <summary>
        /// BitConverter uses machine byte order, so the Decompressor has to run on a machine with
        /// the same byte order.
        /// </summary>
        protected void WriteLong(System.IO.Stream to, long value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            to.Write(bytes, 0, bytes.Length);
        }
    }
}
