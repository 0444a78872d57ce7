/*
 * Reads and writes typed values as raw bytes on a wrapped stream, which is either a MemoryStream
 * it creates itself or one the caller passes in. Each Write overload has a Read overload that must
 * be called in the same order: fixed-size numbers go through BitConverter in the machine's byte
 * order, byte arrays and strings carry a four-byte Int32 length prefix, bitmaps travel as
 * length-prefixed PNG bytes, and points, sizes and rectangles are written field by field. The
 * named ReadX and WriteX methods only forward to those overloads. Raw bytes pass through
 * ReadFromBasestream and WriteToBasestream, and bCloseStream decides whether disposal closes the
 * wrapped stream.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing.Imaging;
using System.Drawing;

namespace Common.Helpers
{
    public class StreamHelper : IDisposable
    {
        /// <summary>
        /// True when disposal must close strBaseStream; the constructors set it from leaveopen or
        /// their own default, and Close forces it on.
        /// </summary>
        private bool bCloseStream;
        /// <summary>
        /// Set by the first Dispose(true) and never cleared; afterwards BaseStream and the guarded
        /// methods throw ObjectDisposedException.
        /// </summary>
        private bool bDisposing;
        private Stream strBaseStream;

        // Constructors
        public StreamHelper()
        {
            this.bCloseStream = true;
            // An internally created MemoryStream is growable and owned, so it is closed on
            // disposal.
            this.strBaseStream = new MemoryStream();
        }

        /// <summary>
        /// leaveopen is stored inverted in bCloseStream, so true means disposal does not close the
        /// stream.
        /// </summary>
        public StreamHelper(bool leaveopen)
        {
            this.bCloseStream = !leaveopen;
            this.strBaseStream = new MemoryStream();
        }

        public StreamHelper(byte[] buffer)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

            this.bCloseStream = true;
            // A MemoryStream over a caller's array keeps that fixed size: reads see the array and
            // writes overwrite it, but writing past its end throws NotSupportedException.
            this.strBaseStream = new MemoryStream(buffer);
        }

        public StreamHelper(byte[] buffer, bool leaveopen)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

            this.bCloseStream = !leaveopen;
            this.strBaseStream = new MemoryStream(buffer);
        }

        public StreamHelper(Stream basestream)
        {
            if (basestream == null)
            {
                throw new ArgumentNullException("basestream");
            }

            // A caller's stream is left open by default, unlike the byte[] constructors, which
            // close theirs.
            this.bCloseStream = false;
            this.strBaseStream = basestream;
        }

        public StreamHelper(Stream basestream, bool leaveopen)
        {
            if (basestream == null)
            {
                throw new ArgumentNullException("basestream");
            }

            this.bCloseStream = !leaveopen;
            this.strBaseStream = basestream;
        }

        // Destructors

        ~StreamHelper()
        {
            // Dispose(false) does no work, so finalization leaves the wrapped stream untouched.
            this.Dispose(false);
        }

        // Methods

        public Stream BaseStream
        {
            get
            {
                // Disposal is checked first, so after Dispose callers get ObjectDisposedException
                // rather than a null reference.
                if (this.Disposing)
                {
                    throw new ObjectDisposedException(GetType().Name);
                }

                if (this.strBaseStream == null)
                {
                    throw new NullReferenceException();
                }
                
                return this.strBaseStream;
            }
        }

        /// <summary>
        /// Like every member that goes through BaseStream, this throws ObjectDisposedException once
        /// the helper is disposed.
        /// </summary>
        public bool CanRead
        {
            get
            {
                return this.BaseStream.CanRead;
            }
        }

        public bool CanSeek
        {
            get
            {
                return this.BaseStream.CanSeek;
            }
        }

        public bool CanWrite
        {
            get
            {
                return this.BaseStream.CanWrite;
            }
        }

        /// <summary>
        /// Unlike Dispose, Close closes the wrapped stream even when it was built with leaveopen,
        /// and a second Close throws ObjectDisposedException while a second Dispose does nothing.
        /// </summary>
        public void Close()
        {
            if (this.Disposing)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (!this.bCloseStream)
            {
                this.bCloseStream = true;
            }

            Dispose(true);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Flipping bDisposing from false to true inside the guard makes every later call a no-op,
        /// so the stream is closed at most once.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing && !this.bDisposing)
            {
                this.bDisposing = !this.bDisposing;
                
                if (this.bCloseStream)
                {
                    this.strBaseStream.Close();
                }

                // Dropping the reference means a disposed helper no longer keeps a caller's stream
                // reachable.
                this.strBaseStream = null;
            }
        }

        public bool Disposing
        {
            get
            {
                return this.bDisposing;
            }
        }

        public long Length
        {
            get
            {
                return this.BaseStream.Length;
            }
        }

        /// <summary>
        /// Setting Position throws for a non-seekable stream, as Stream.Position does.
        /// </summary>
        public long Position
        {
            get
            {
                return this.BaseStream.Position;
            }

            set
            {
                this.BaseStream.Position = value;
            }
        }

        public void Read(out Bitmap value)
        {
            MemoryStream mStream = null;

            try
            {
                byte[] data;

                // A negative or truncated length prefix throws from Read(out byte[]) before any
                // Bitmap is built.
                this.Read(out data);

                // The false argument makes this MemoryStream read-only; it wraps the
                // length-prefixed bytes written by Write(Bitmap).
                mStream = new MemoryStream(data, false);
                value = new Bitmap(mStream);
                // The bitmap may read from its stream for as long as it lives, so only a failed
                // read closes it.
                mStream = null;
            }
            finally
            {
                if (mStream != null)
                {
                    mStream.Close();
                }
            }
        }
        
        public void Read(out bool value)
        {
            // Encoding a zero value only sizes the buffer to the type's width, one byte for bool
            // here; the same trick sizes the other primitive reads.
            byte[] buffer = BitConverter.GetBytes(false);

            this.ReadFromBasestream(buffer);
            value = BitConverter.ToBoolean(buffer, 0);
        }

        public void Read(out byte value)
        {
            byte[] buffer = new byte[1];

            this.ReadFromBasestream(buffer);
            value = buffer[0];
        }

        public void Read(out byte[] values)
        {
            int length;

            // Example: on a little-endian machine the prefix bytes 03 00 00 00 give length 3, and
            // the next three bytes become the array; a prefix of 0 returns an empty array without
            // reading further.
            this.Read(out length);

            if (length >= 0)
            {
                values = new byte[length];

                if (values.Length > 0)
                {
                    this.ReadFromBasestream(values);
                }
            }
            else
            {
                // A negative prefix cannot be a length, so reading stops here.
                throw new Exception("Readed buffer length is a negative value!");
            }
        }
        
        public void Read(out char value)
        {
            // A char takes two bytes, one UTF-16 code unit.
            byte[] buffer = BitConverter.GetBytes(new char());

            this.ReadFromBasestream(buffer);
            value = BitConverter.ToChar(buffer, 0);
        }

        public void Read(out Color value)
        {
            int argb;

            this.Read(out argb);

            // The Int32 holds the colour as packed ARGB from Color.ToArgb, so a named colour comes
            // back as an unnamed one with the same components.
            value = Color.FromArgb(argb);
        }

        public void Read(out DateTime value)
        {
            long ticks;

            this.Read(out ticks);
            
            // Only ticks are stored, so the DateTimeKind is lost and the result is always
            // Unspecified.
            value = new DateTime(ticks);
        }

        public void Read(out double value)
        {
            byte[] buffer = BitConverter.GetBytes(0D);

            this.ReadFromBasestream(buffer);
            value = BitConverter.ToDouble(buffer, 0);
        }

        public void Read(out float value)
        {
            byte[] buffer = BitConverter.GetBytes(0F);

            this.ReadFromBasestream(buffer);
            value = BitConverter.ToSingle(buffer, 0);
        }

        public void Read(out Guid value)
        {
            byte[] buffer = new byte[16];

            this.ReadFromBasestream(buffer);
            // Sixteen bytes in Guid.ToByteArray order, matching Write(Guid).
            value = new Guid(buffer);
        }

        public void Read(out int value)
        {
            byte[] buffer = BitConverter.GetBytes(0);

            this.ReadFromBasestream(buffer);
            value = BitConverter.ToInt32(buffer, 0);
        }

        public void Read(out long value)
        {
            byte[] buffer = BitConverter.GetBytes(0L);

            this.ReadFromBasestream(buffer);
            value = BitConverter.ToInt64(buffer, 0);
        }

        public void Read(out Point value)
        {
            int x;

            // X is read before Y, the order Write(Point) uses.
            this.Read(out x);

            int y;

            this.Read(out y);

            value = new Point(x, y);
        }

        public void Read(out Rectangle value)
        {
            Point location;

            // Location then Size, four Int32 values in X, Y, Width, Height order, the layout
            // Write(Rectangle) produces.
            this.Read(out location);

            Size size;

            this.Read(out size);

            value = new Rectangle(location.X, location.Y, size.Width, size.Height);
        }

        public void Read(out RectangleF value)
        {
            // Four floats in X, Y, Width, Height order, matching Write(RectangleF).
            float x;

            this.Read(out x);

            float y;

            this.Read(out y);

            float width;

            this.Read(out width);

            float height;

            this.Read(out height);

            value = new RectangleF(x, y, width, height);
        }

        public void Read(out short value)
        {
            byte[] buffer = BitConverter.GetBytes((short)0);

            this.ReadFromBasestream(buffer);
            value = BitConverter.ToInt16(buffer, 0);
        }

        public void Read(out Size value)
        {
            int width;

            this.Read(out width);

            int height;

            this.Read(out height);

            value = new Size(width, height);
        }

        public void Read(out SizeF value)
        {
            float width;

            this.Read(out width);

            float height;

            this.Read(out height);

            value = new SizeF(width, height);
        }

        public virtual void Read(out string value)
        {
            byte[] data;

            this.Read(out data);

            // A zero length prefix yields String.Empty, so a null string cannot be round-tripped;
            // Write(string) rejects null before anything is written.
            if (data.Length == 0)
            {
                value = String.Empty;
            }
            else
            {
                // Decoding assumes the UTF-8 bytes Write(string) produced.
                value = Encoding.UTF8.GetString(data, 0, data.Length);
            }
        }

        public void Read(out uint value)
        {
            byte[] buffer = BitConverter.GetBytes(0U);

            this.ReadFromBasestream(buffer);
            value = BitConverter.ToUInt32(buffer, 0);
        }

        public void Read(out ulong value)
        {
            byte[] buffer = BitConverter.GetBytes(0UL);

            this.ReadFromBasestream(buffer);
            value = BitConverter.ToUInt64(buffer, 0);
        }

        public void Read(out ushort value)
        {
            byte[] buffer = BitConverter.GetBytes((ushort)0);

            this.ReadFromBasestream(buffer);
            value = BitConverter.ToUInt16(buffer, 0);
        }

        /// <summary>
        /// The ReadX methods below return what the matching Read(out) overload produces and add no
        /// checks of their own.
        /// </summary>
        public Bitmap ReadBitmap()
        {
            Bitmap value;

            this.Read(out value);

            return value;
        }

        public bool ReadBool()
        {
            bool value;

            this.Read(out value);

            return value;
        }

        public byte ReadByte()
        {
            byte value;
            
            this.Read(out value);

            return value;
        }

        public byte[] ReadBytes()
        {
            byte[] value;

            this.Read(out value);

            return value;
        }

        public char ReadChar()
        {
            char value;

            this.Read(out value);

            return value;
        }

        public Guid ReadGuid()
        {
            Guid value;

            this.Read(out value);

            return value;
        }

        public Color ReadColor()
        {
            Color value;

            this.Read(out value);

            return value;
        }

        public DateTime ReadDateTime()
        {
            DateTime value;

            this.Read(out value);
            
            return value;
        }

        public double ReadDouble()
        {
            double value;

            this.Read(out value);

            return value;
        }

        public float ReadFloat()
        {
            float value;

            this.Read(out value);

            return value;
        }

        public void ReadFrom(Stream stream)
        {
            // -1 means copy until the source stream is exhausted.
            this.ReadFrom(stream, -1L);
        }

        public void ReadFrom(Stream stream, long count)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            // Only -1 is accepted among negative counts; a count of 0 performs a single
            // zero-length read and copies nothing.
            if (count < 0L && count != -1L)
            {
                throw new ArgumentOutOfRangeException("count");
            }

            if (!stream.CanRead)
            {
                throw new NotSupportedException("Stream not readable!");
            }

            // The base stream must accept writes: a helper over a caller's byte array is writable,
            // but only up to that array's size.
            if (!this.CanWrite)
            {
                throw new NotSupportedException("BaseStream not writeable!");
            }

            byte[] buffer = new byte[1024];

            int bytesread = 0;
            int bytestoread = buffer.Length;

            // Example with count 2500: two full 1024-byte chunks leave 452, the third pass asks
            // for exactly 452, and count reaching 0 ends the loop; a source that runs dry first
            // leaves count above 0 and throws below.
            do
            {
                if (buffer.Length <= count || count == -1L)
                {
                    if (bytesread != buffer.Length)
                    {
                        bytestoread = buffer.Length;
                    }
                }
                else
                {
                    bytestoread = (int)count;
                }

                bytesread = stream.Read(buffer, 0, bytestoread);

                if (bytesread > 0)
                {
                    // Bytes land at the base stream's current Position, which is not rewound
                    // before or after.
                    this.BaseStream.Write(buffer, 0, bytesread);

                    if (count > 0L)
                    {
                        count -= bytesread;
                    }
                }
            }
            while (bytesread > 0 && count != 0L);

            if (count > 0L)
            {
                throw new Exception("Not all bytes could be copied!");
            }
        }

        /// <summary>
        /// Virtual so a subclass can change how raw bytes are pulled; every fixed-size Read
        /// overload funnels through here.
        /// </summary>
        protected virtual void ReadFromBasestream(byte[] buffer)
        {
            if (this.Disposing)
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }            

            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            
            if (buffer.Length > 0)
            {
                // One Read call must fill the whole buffer; a stream that returns fewer bytes,
                // including at end of stream, causes IOException, and the bytes it did return are
                // already consumed.
                int read = this.BaseStream.Read(buffer, 0, buffer.Length);

                if (read != buffer.Length)
                {
                    throw new IOException("Can't read enough bytes to fill the given byte array buffer !");
                }
            }
        }

        public int ReadInt()
        {
            int value;

            this.Read(out value);

            return value;
        }

        public long ReadLong()
        {
            long value;

            this.Read(out value);

            return value;
        }

        public Point ReadPoint()
        {
            Point value;

            this.Read(out value);

            return value;
        }

        public Rectangle ReadRectangle()
        {
            Rectangle value;

            this.Read(out value);

            return value;
        }

        public RectangleF ReadRectangleF()
        {
            RectangleF value;

            this.Read(out value);

            return value;
        }

        public short ReadShort()
        {
            short value;

            this.Read(out value);

            return value;
        }

        public Size ReadSize()
        {
            Size value;

            this.Read(out value);

            return value;
        }

        public SizeF ReadSizeF()
        {
            SizeF value;

            this.Read(out value);

            return value;
        }

        public string ReadString()
        {
            string value;

            this.Read(out value);

            return value;
        }

        public uint ReadUInt()
        {
            uint value;

            this.Read(out value);

            return value;
        }

        public ulong ReadULong()
        {
            ulong value;

            this.Read(out value);

            return value;
        }

        public ushort ReadUShort()
        {
            ushort value;

            this.Read(out value);

            return value;
        }

        public byte[] ToArray()
        {
            byte[] data;

            this.ToArray(out data);

            return data;
        }

        public void ToArray(out byte[] buffer)
        {
            if (this.Disposing)
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }

            // A MemoryStream's ToArray returns its whole contents whatever the current Position.
            if (this.strBaseStream is MemoryStream)
            {
                buffer = (this.strBaseStream as MemoryStream).ToArray();
            }
            else
            {                
                // -1 marks that no Position was saved, so the finally block restores nothing for a
                // non-seekable stream.
                long position = -1L;
                MemoryStream mStream = null;

                try
                {
                    mStream = new MemoryStream();

                    // Seekable streams are rewound so the copy starts at byte 0, and the saved
                    // Position is put back in the finally block even if copying throws; a
                    // non-seekable stream is copied from wherever it currently stands.
                    if (this.CanSeek)
                    {
                        position = this.Position;
                        this.Position = 0;

                        mStream.SetLength(this.Length);
                    }

                    mStream.ReadFrom(this.strBaseStream);
                    buffer = mStream.ToArray();
                }
                finally
                {                   
                    if (mStream != null)
                    {
                        mStream.Close();
                    }

                    if (position >= 0)
                    {
                        this.Position = position;
                    }
                }
            }
        }

        public void Write(Bitmap value)
        {
            if (this.Disposing)
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }
            
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            MemoryStream mStream = null;

            try
            {
                mStream = new MemoryStream();

                // Bitmaps are always stored as PNG whatever their original format, and Read(out
                // Bitmap) decodes that PNG.
                value.Save(mStream, ImageFormat.Png);

                mStream.Position = 0L;

                byte[] dataToWrite = mStream.ToArray();

                // Goes through Write(byte[]), so the PNG bytes carry the Int32 length prefix
                // Read(out Bitmap) expects.
                this.Write(dataToWrite);
            }
            finally
            {
                if (mStream != null)
                {
                    mStream.Close();
                }
            }
        }

        public void Write(bool value)
        {
            byte[] buffer = BitConverter.GetBytes(value);

            this.WriteToBasestream(buffer);
        }

        public void Write(byte value)
        {
            byte[] buffer = new byte[1];

            buffer[0] = value;

            this.WriteToBasestream(buffer);
        }

        /// <summary>
        /// Null is rejected before the prefix is written, so a failed call leaves the stream
        /// unchanged.
        /// </summary>
        public void Write(byte[] values)
        {
            if (values == null)
            {
                throw new ArgumentNullException("buffer");
            }

            // The Int32 length comes first so Read(out byte[]) knows how many bytes follow; an
            // empty array writes just the four-byte prefix 0.
            this.Write(values.Length);
            this.WriteToBasestream(values);
        }
        
        public void Write(char value)
        {
            byte[] buffer = BitConverter.GetBytes(value);

            this.WriteToBasestream(buffer);
        }

        public void Write(Color value)
        {
            // ToArgb packs alpha, red, green and blue into one Int32.
            this.Write(value.ToArgb());
        }

        /// <summary>
        /// Stored as an eight-byte Int64 tick count.
        /// </summary>
        public void Write(DateTime value)
        {
            this.Write(value.Ticks);
        }

        public void Write(double value)
        {
            byte[] buffer = BitConverter.GetBytes(value);

            this.WriteToBasestream(buffer);
        }

        public void Write(float value)
        {
            byte[] buffer = BitConverter.GetBytes(value);

            this.WriteToBasestream(buffer);
        }

        public void Write(Guid value)
        {
            // Guid.ToByteArray gives 16 bytes, the count Read(out Guid) expects.
            byte[] buffer = value.ToByteArray();

            this.WriteToBasestream(buffer);
        }

        public void Write(int value)
        {
            byte[] buffer = BitConverter.GetBytes(value);

            this.WriteToBasestream(buffer);
        }

        public void Write(long value)
        {
            byte[] buffer = BitConverter.GetBytes(value);

            this.WriteToBasestream(buffer);
        }

        public void Write(Point value)
        {
            // Two Int32 values, X then Y, eight bytes in all.
            this.Write(value.X);
            this.Write(value.Y);
        }

        public void Write(PointF value)
        {
            // PointF is written as two floats, X then Y.
            this.Write(value.X);
            this.Write(value.Y);
        }

        public void Write(Rectangle value)
        {
            this.Write(value.Location);
            this.Write(value.Size);
        }

        public void Write(RectangleF value)
        {
            this.Write(value.X);
            this.Write(value.Y);
            this.Write(value.Width);
            this.Write(value.Height);
        }

        public void Write(short value)
        {
            byte[] buffer = BitConverter.GetBytes(value);

            this.WriteToBasestream(buffer);
        }

        public void Write(Size value)
        {
            this.Write(value.Width);
            this.Write(value.Height);
        }

        public void Write(SizeF value)
        {
            // Two floats, Width then Height.
            this.Write(value.Width);
            this.Write(value.Height);
        }

        /// <summary>
        /// Virtual, as is Read(out string); a subclass that overrides one must override the other
        /// to keep the layout symmetric.
        /// </summary>
        public virtual void Write(string value)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(value);

            // Goes through Write(byte[]), so the UTF-8 byte count, not the character count,
            // becomes the prefix; for non-ASCII text the two differ.
            this.Write(buffer);
        }

        public void Write(uint value)
        {
            byte[] buffer = BitConverter.GetBytes(value);

            this.WriteToBasestream(buffer);
        }

        public void Write(ulong value)
        {
            byte[] buffer = BitConverter.GetBytes(value);

            this.WriteToBasestream(buffer);
        }

        public void Write(ushort value)
        {
            byte[] buffer = BitConverter.GetBytes(value);

            this.WriteToBasestream(buffer);
        }

        public void WriteBitmap(Bitmap value)
        {
            this.Write(value);
        }

        public void WriteBool(bool value)
        {
            this.Write(value);
        }

        public void WriteByte(byte value)
        {
            this.Write(value);
        }

        public void WriteByte(sbyte value)
        {
            // A signed byte is widened to short and takes two bytes, so it must be read back with
            // ReadShort, not ReadByte; -1 is written as FF FF.
            this.Write((short)value);
        }

        public void WriteBytes(byte[] values)
        {
            this.Write(values);
        }

        public void WriteChar(char value)
        {
            this.Write(value);
        }

        public void WriteColor(Color value)
        {
            this.Write(value);
        }

        public void WriteDateTime(DateTime value)
        {
            this.Write(value);
        }

        public void WriteDouble(double value)
        {
            this.Write(value);
        }

        public void WriteFloat(float value)
        {
            this.Write(value);
        }

        public void WriteGuid(Guid value)
        {
            this.Write(value);
        }

        public void WriteInt(int value)
        {
            this.Write(value);
        }

        public void WriteLong(long value)
        {
            this.Write(value);
        }

        public void WritePoint(Point value)
        {
            this.Write(value);
        }

        public void WriteRectangle(Rectangle value)
        {
            this.Write(value);
        }

        public void WriteRectangleF(RectangleF value)
        {
            this.Write(value);
        }

        public void WriteShort(short value)
        {
            this.Write(value);
        }

        public void WriteSize(Size value)
        {
            this.Write(value);
        }

        public void WriteSizeF(SizeF value)
        {
            this.Write(value);
        }

        public void WriteString(string value)
        {
            this.Write(value);
        }

        public void WriteTo(Stream stream)
        {
            if (this.Disposing)
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }

            if (stream == null)
            {
                throw new ArgumentNullException();
            }

            if (!stream.CanWrite)
            {
                throw new NotSupportedException("Stream is not writeable!");
            }

            if (!this.CanRead)
            {
                throw new NotSupportedException("BaseStream is not readable!");
            }

            // Like ToArray, a seekable stream is copied from byte 0 and its Position restored
            // afterwards; a non-seekable one is copied from its current position to its end.
            long position = -1L;

            if (this.CanSeek)
            {
                position = this.Position;

                this.Position = 0L;
            }

            byte[] buffer = new byte[1024];

            int read;

            while ((read = this.BaseStream.Read(buffer, 0, buffer.Length)) != 0)
            {
                stream.Write(buffer, 0, read);
            }

            // Example: after writing 20 bytes Position is 20; the copy reads 20 bytes and leaves
            // Position at 20, so no seek is needed.
            if (position >= 0 && position != this.Position)
            {
                this.Position = position;
            }
        }

        /// <summary>
        /// No disposal check here because BaseStream throws ObjectDisposedException itself; empty
        /// buffers skip the Write call.
        /// </summary>
        protected virtual void WriteToBasestream(byte[] buffer)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

            if (buffer.Length > 0)
            {
                this.BaseStream.Write(buffer, 0, buffer.Length);
            }
        }

        public void WriteUInt(uint value)
        {
            this.Write(value);
        }

        public void WriteULong(ulong value)
        {
            this.Write(value);
        }

        public void WriteUShort(ushort value)
        {
            this.Write(value);
        }
    }
}
