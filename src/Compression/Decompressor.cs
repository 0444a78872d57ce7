using System;
using System.Text;

using System.Security.Permissions;

namespace Common.Compression
{
    /// <summary>
    /// Provides a thread-safe object facility that  
    /// DEcompresses a Stream or a byte[] buffer and 
    /// returns the result. Supports Asynchronous methods.
    /// </summary>
    public class Decompressor : System.IDisposable
    {
        bool bDisposing;
        protected bool bReadCompressedLength;
        /// <summary>
        /// The default must agree with the Compressor's WriteDecoderBytes; otherwise the property
        /// bytes are taken as the length field.
        /// </summary>
        protected bool bReadDecoderProperties = true;
        protected SevenZip.Compression.LZMA.Decoder LZMADecoder;
        protected Properties LZMAProps;

        #region Constructors
        /// <summary>
        /// Initalize new decompressor with default
        /// decompression properties
        /// </summary>
        public Decompressor()
        {
            LZMADecoder = new SevenZip.Compression.LZMA.Decoder();
            LZMAProps = new Properties();
        }
        /// <summary>
        /// Constructor for Decompressor. Constructs a new
        /// instance of a thread-safe object that DEcompresses
        /// a Stream and returns the result.
        /// </summary>
        /// <param name="properties"></param>
        public Decompressor(Properties properties)
        {
            LZMADecoder = new SevenZip.Compression.LZMA.Decoder();
            // Unlike the Compressor, a null value is accepted here; it only matters when
            // ReadDecoderProperties is false, where Decompress then throws.
            LZMAProps = properties;
        }
        #endregion

        #region Asynchronous Methods
        /// <summary>
        /// Initializes an asynchronous DEcompress operation.
        /// </summary>
        /// <param name="buffer">Buffer to be DEcompressed</param>
        /// <param name="callback">The callback delegate. Must be specified.</param>
        /// <param name="state">An object containing state information for this request. Maybe null.</param>
        public void BeginDecompress(byte[] buffer, DeCompressCallback callback, object state)
        {
            if (Disposing)
                throw new System.ObjectDisposedException(this.GetType().Name);

            if (buffer == null)
                throw new System.ArgumentNullException("buffer");

            if (callback == null)
                throw new System.ArgumentNullException("callback");

            // This only queues the callback; the callback must call EndDecompress to do the work.
            AsyncDeCompressState result = new AsyncDeCompressState(buffer, false, callback, state);

            result.StartThread();
        }
        /// <summary>
        /// Initializes an asynchronous DEcompress operation.
        /// </summary>
        /// <param name="from">Stream from which to read</param>
        /// <param name="to">Stream where to store DEcompressed data</param>
        /// <param name="callback">The callback delegate. Must be specified.</param>
        /// <param name="state">An object containing state information for this request. Maybe null.</param>
        public void BeginDecompress(System.IO.Stream from, System.IO.Stream to, DeCompressCallback callback, object state)
        {
            if (Disposing)
                throw new System.ObjectDisposedException(this.GetType().Name);

            if (from == null)
                throw new System.ArgumentNullException("from");
            if (to == null)
                throw new System.ArgumentNullException("to");
            if (callback == null)
                throw new System.ArgumentNullException("callback");

            AsyncDeCompressState result = new AsyncDeCompressState(from, to, false, callback, state);

            result.StartThread();
        }
        #endregion

        #region Synchronous Methods
        /// <summary>
        /// Decompress the provided buffer, returning a new buffer.
        /// </summary>
        /// <param name="buffer">To be decompressed</param>
        /// <returns>Decompressed buffer</returns>
        public byte[] Decompress(byte[] buffer)
        {
            if (Disposing)
                throw new System.ObjectDisposedException(this.GetType().Name);
            if (buffer == null)
                throw new System.ArgumentNullException("buffer");
            if (buffer.Length == 0)
                throw new System.ArgumentOutOfRangeException("buffer");

            byte[] ret = null;

            System.IO.MemoryStream FromMS = null;
            System.IO.MemoryStream ToMS = null;
            try
            {
                FromMS = new System.IO.MemoryStream(buffer);
                ToMS = new System.IO.MemoryStream();

                Decompress(FromMS, ToMS);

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
        /// Decompress the provided stream, outputting to the other stream.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        public void Decompress(System.IO.Stream from, System.IO.Stream to)
        {
            // The lock on this serialises use of the single decoder instance.
            lock (this)
            {
                long inSize, outSize;
                if (Disposing)
                    throw new System.ObjectDisposedException(this.GetType().Name);
                if (from == null)
                    throw new System.ArgumentNullException("from");
                if (to == null)
                    throw new System.ArgumentNullException("to");
                // Throws when the source is already at its end; the source stream must support
                // Length and Position.
                if(from.Position == from.Length)
                    throw new System.ArgumentOutOfRangeException("from", "Nothing to process!");
                if (LZMAProps == null)
                    throw new System.NullReferenceException("LZMA Properties");

                inSize = -1;
                outSize = -1;

                if (bReadDecoderProperties)
                {
                    // The 5 property bytes written by the Compressor; a short read means the
                    // header is truncated.
                    byte[] properties = new byte[5];
                    if (from.Read(properties, 0, properties.Length) == properties.Length)
                        LZMADecoder.SetDecoderProperties(properties);
                    else
                        throw new Exception("Decompress: Reading decoder props failed!");
                }
                else
                {
                    // Without a header, the configured properties must match the ones used to
                    // compress.
                    LZMAProps.Set(LZMADecoder);
                }

                // The uncompressed length written by the Compressor, which tells the decoder how
                // much output to produce.
                outSize = ReadLong(from);

                if (bReadCompressedLength == true)
                {
                    // Read only when the Compressor wrote the length slot; both sides must agree
                    // or the layout shifts by 8 bytes.
                    inSize = ReadLong(from);
                    // A stored length larger than the bytes remaining means truncated or
                    // mismatched input.
                    if (inSize > (from.Length - from.Position))
                        throw new Exception("Compressed length is higher then the from (Stream) length!");
                }
                else
                {
                    // Without a stored length, everything left in the stream is treated as
                    // compressed data.
                    inSize = (from.Length - from.Position);
                }

                LZMADecoder.Code(from, to, inSize, outSize, null);
            }
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Dispose any used resources
        /// </summary>
        public void Dispose()
        {
            // The flag is checked before locking, so Dispose waits for a running Decompress to
            // finish.
            if (!bDisposing)
            {
                lock (this)
                {
                    bDisposing = true;

                    LZMADecoder = null;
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
        /// Completes an asynchronous DEcompress operation.
        /// </summary>
        /// <param name="state">Original userstate</param>
        public void EndDecompress(IAsyncDeCompressState state)
        {
            if (Disposing)
                throw new System.ObjectDisposedException(this.GetType().Name);
            if (state == null)
                throw new System.ArgumentNullException("state");

            AsyncDeCompressState adc = state as AsyncDeCompressState;
            // Runs synchronously on the caller's thread, and only for stream decompress jobs.
            if (!adc.Compress && adc.From != null && adc.To != null)
                Decompress(adc.From, adc.To);
        }
        /// <summary>
        /// Completes an asynchronous DEcompress operation.
        /// </summary>
        /// <param name="state">Original userstate</param>
        /// <param name="buffer">Decompressed buffer</param>
        /// <returns>Returns true if job was done</returns>
        public bool EndDecompress(IAsyncDeCompressState state, out byte[] buffer)
        {
            if (Disposing)
                throw new System.ObjectDisposedException(this.GetType().Name);
            if (state == null)
                throw new System.ArgumentNullException("state");

            AsyncDeCompressState adc = state as AsyncDeCompressState;
            buffer = null;
            if (!adc.Compress && adc.Buffer != null)
                buffer = Decompress(adc.Buffer);

            return buffer != null;
        }
        #endregion

        #region Properties


        /// <summary>
        /// Get or Set _internal_ LZMA decoder properties.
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
                // Unlike the Compressor, the disposed check here is made before taking the lock,
                // so a Dispose in between is not caught.
                if (Disposing)
                    throw new System.ObjectDisposedException(this.GetType().Name);
                lock (this)
                {
                    LZMAProps = value;
                }
            }
        }
        /// <summary>
        /// Enable or Disable reading compressed length from source stream
        /// </summary>
        public bool ReadCompressedLength
        {
            get
            {
                if (Disposing)
                    throw new System.ObjectDisposedException(this.GetType().Name);
                return bReadCompressedLength;
            }
            set
            {
                if (Disposing)
                    throw new System.ObjectDisposedException(this.GetType().Name);
                lock (this)
                {
                    bReadCompressedLength = value;
                }
            }
        }

        /// <summary>
        /// Enable or Disable reading decoder properties from source stream
        /// </summary>
        public bool ReadDecoderProperties
        {
            get
            {
                if (Disposing)
                    throw new System.ObjectDisposedException(this.GetType().Name);
                return bReadDecoderProperties;
            }
            set
            {
                if (Disposing)
                    throw new System.ObjectDisposedException(this.GetType().Name);
                lock (this)
                {
                    bReadDecoderProperties = value;
                }
            }
        }
        #endregion

        /// <summary>
        /// Reads 8 bytes in machine byte order, matching Compressor.WriteLong; a short read throws.
        /// A single Read call can return fewer bytes than asked on some streams, which also makes
        /// this throw.
        /// </summary>
        protected long ReadLong(System.IO.Stream from)
        {
            byte[] bytes = new byte[8];
            if (from.Read(bytes, 0, bytes.Length) != bytes.Length)
                throw new Exception("ReadLong: Can't read long!");
            else
                return BitConverter.ToInt64(bytes, 0);
        }
    }
}
