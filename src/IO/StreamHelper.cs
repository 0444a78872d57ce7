/*
 * Serializes primitive values, drawing structs, strings, bitmaps and nested streams to and from a
 * wrapped Stream as raw binary. Fixed-size values go through BitConverter in the machine's byte
 * order, and composite structs are written field by field. Strings, bitmaps and streams carry a
 * length prefix so the reader knows where each block ends. Nothing in the data records a type, so
 * each Read call must match the Write call made at that position, in the same order. Close and
 * Dispose both end the helper's use of the stream by setting BaseStream to null, which is what
 * IsDisposed checks.
 */
using System;
using System.Text;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace Common.IO
{
    #region ====== CLASS ======

    /// <summary>
    /// Holds no position or buffer of its own: every read and write goes straight to BaseStream and
    /// advances that stream's Position.
    /// </summary>
    public class StreamHelper : IDisposable
    {
        #region ----- Constructor -----

        /// <summary>
        /// Wraps a new, empty, growable MemoryStream, so the written bytes can later be taken back
        /// with ToArray.
        /// </summary>
        public StreamHelper()
        {
            BaseStream = new MemoryStream();
            Closing = true;
        }
        /// <summary>
        /// Reads from or overwrites the given array in place; the MemoryStream has the array's
        /// length and cannot grow, so writing past its end throws.
        /// </summary>
        public StreamHelper(byte[] buffer)
        {
            if(buffer == null) { throw new ArgumentNullException("buffer"); }
            BaseStream = new MemoryStream(buffer);
            Closing = true;
        }
        /// <summary>
        /// Capacity only presizes the MemoryStream's buffer; Length still starts at 0, and a
        /// capacity of zero is allowed.
        /// </summary>
        public StreamHelper(int capacity)
        {
            if(capacity < 0) { throw new ArgumentOutOfRangeException("capacity"); }
            BaseStream = new MemoryStream(capacity);
            Closing = true;
        }
        /// <summary>
        /// Closing is true here, so disposing the helper also closes the caller's stream.
        /// </summary>
        public StreamHelper(Stream stream)
        {
            if(stream == null) { throw new ArgumentNullException("stream"); }
            BaseStream = stream;
            Closing = true;
        }
        /// <summary>
        /// With closing false, Dispose leaves the wrapped stream open for the caller, though Close
        /// still closes it.
        /// </summary>
        public StreamHelper(Stream stream, bool closing)
        {
            if(stream == null) { throw new ArgumentNullException("stream"); }
            BaseStream = stream;
            Closing = closing;
        }

        #endregion

        #region ----- Public Fields -----
        
        /// <summary>
        /// Null after Close or Dispose; that null is the only state IsDisposed looks at.
        /// </summary>
        public Stream BaseStream { get; protected set; }

        #endregion

        #region ----- Public Methods -----

        /// <summary>
        /// Close always closes the wrapped stream, whatever Closing says; after this the helper
        /// counts as disposed and any further call but Dispose throws on the null stream.
        /// </summary>
        public void Close()
        {
            BaseStream.Close();
            BaseStream = null;
        }

        #endregion

        #region ----- Private Methods -----

        /// <summary>
        /// Decides only whether Dispose closes the wrapped stream, and the constructors set it.
        /// </summary>
        protected bool Closing { get; set; }

        #endregion

        #region ----- IDisposable Members -----

        /// <summary>
        /// With Closing true the stream is closed once. Either way BaseStream ends up null, so a
        /// second Dispose does nothing, and with Closing false the stream is let go but stays open.
        /// </summary>
        public void Dispose()
        {
            if(Closing && !IsDisposed) { Close(); }            
            if(BaseStream != null) { BaseStream = null; }
        }
        public bool IsDisposed { get { return BaseStream == null; } }

        #endregion

        #region ----- Stream Properties -----

        public long Length
        {
            get { return BaseStream.Length; }
            set { BaseStream.SetLength(value); }
        }
        public long Position
        {
            get { return BaseStream.Position; }
            set { BaseStream.Position = value; }
        }

        #endregion

        #region ----- Read From Stream -----

        /// <summary>
        /// Expects an Int32 byte count followed by that many bytes of an encoded image, the layout
        /// Write(Bitmap) produces.
        /// </summary>
        public void Read(out Bitmap value)
        {
            Int32 count;
            Read(out count);

            // The whole image is read into memory first so the bitmap gets its own stream and does
            // not consume bytes of the outer stream past its block. That stream stays open, as the
            // bitmap may read from it for as long as it lives.
            byte[] bitmapBuffer = ReadBuffer(count);

            MemoryStream bitmapStream = new MemoryStream(bitmapBuffer);
            bitmapStream.Position = 0;
            value = new Bitmap(bitmapStream);
        }
        /// <summary>
        /// Reads one byte; BitConverter.ToBoolean yields true for any nonzero byte.
        /// </summary>
        public void Read(out Boolean value)
        {
            Byte[] buffer = new Byte[1];
            Read(buffer);
            value = BitConverter.ToBoolean(buffer, 0);
        }
        public void Read(out Byte value)
        {
            Byte[] buffer = new Byte[1];
            Read(buffer);
            value = buffer[0];
        }
        /// <summary>
        /// Needs the whole buffer from a single BaseStream.Read call, and if that call returns
        /// fewer bytes, IOException is thrown. A zero-length buffer reads nothing and passes.
        /// </summary>
        public void Read(Byte[] buffer)
        {
            if(buffer == null) { throw new ArgumentNullException("buffer"); }                        
            if(BaseStream.Read(buffer, 0, buffer.Length) != buffer.Length)
            {
                throw new IOException("Can't read enough bytes!"); 
            }
        }
        /// <summary>
        /// Loops until count bytes are gathered, asking for at most 4096 per call, so data handed
        /// back in smaller pieces is still collected in full. For count 10000 the requests are
        /// 4096, 4096 and 1808 if each is filled. A Read returning 0 before the end throws, and
        /// count 0 returns an empty array.
        /// </summary>
        private byte[] ReadBuffer(int count)
        {
            if(count < 0) { throw new IOException("Readed buffer length is under zero!"); }
            using(MemoryStream memory = new MemoryStream())
            {
                byte[] chunk = new byte[4096];
                while(count > 0)
                {
                    int readed = BaseStream.Read(chunk, 0, Math.Min(count, chunk.Length));
                    if(readed <= 0) { throw new IOException("Can't read enough bytes!"); }
                    memory.Write(chunk, 0, readed);
                    count -= readed;
                }
                return memory.ToArray();
            }
        }
        public void Read(out Char value)
        {
            Byte[] buffer = BitConverter.GetBytes(Char.MinValue); // Size of char!
            Read(buffer);            
            value = BitConverter.ToChar(buffer, 0);
        }
        /// <summary>
        /// Restores a color from its 32-bit ARGB value; a named color comes back as an unnamed one
        /// with the same components.
        /// </summary>
        public void Read(out Color value)
        {
            Int32 argb;
            Read(out argb);
            value = Color.FromArgb(argb);
        }
        /// <summary>
        /// Restores only the tick count, so the DateTime comes back with Kind Unspecified whatever
        /// it was when written.
        /// </summary>
        public void Read(out DateTime value)
        {
            Int64 ticks;
            Read(out ticks);            
            value = new DateTime(ticks);
        }
        public void Read(out Double value)
        {
            // Only the length of this array matters, 8 bytes; Read overwrites its contents.
            Byte[] buffer = BitConverter.GetBytes(Double.MinValue);
            Read(buffer);
            value = BitConverter.ToDouble(buffer, 0);
        }
        public void Read(out Single value)
        {
            // Sized the same way as the Double read, giving 4 bytes.
            Byte[] buffer = BitConverter.GetBytes(Single.MinValue);
            Read(buffer);
            value = BitConverter.ToSingle(buffer, 0);
        }
        /// <summary>
        /// 16 bytes in the layout of Guid.ToByteArray, matching Write(Guid).
        /// </summary>
        public void Read(out Guid value)
        {
            Byte[] buffer = new Byte[16];
            Read(buffer);
            value = new Guid(buffer);
        }
        public void Read(out Int32 value)
        {
            Byte[] buffer = new Byte[4];
            Read(buffer);            
            value = BitConverter.ToInt32(buffer, 0);
        }
        public void Read(out Int64 value)
        {
            Byte[] buffer = new Byte[8];
            Read(buffer);
            value = BitConverter.ToInt64(buffer, 0);
        }
        public void Read(out Point value)
        {
            Int32 x, y;
            Read(out x);
            Read(out y);
            value = new Point(x, y);
        }
        public void Read(out PointF value)
        {
            Single x, y;
            Read(out x);
            Read(out y);
            value = new PointF(x, y);
        }
        /// <summary>
        /// Reads 16 bytes: X and Y of the location, then width and height, the order
        /// Write(Rectangle) uses.
        /// </summary>
        public void Read(out Rectangle value)
        {
            Point location; Read(out location);
            Size size; Read(out size);
            value = new Rectangle(location.X, location.Y, size.Width, size.Height);
        }
        /// <summary>
        /// Same layout as Rectangle, with four Single values instead of Int32.
        /// </summary>
        public void Read(out RectangleF value)
        {
            PointF location; Read(out location);
            SizeF size; Read(out size);
            value = new RectangleF(location.X, location.Y, size.Width, size.Height);
        }
        public void Read(out Int16 value)
        {
            Byte[] buffer = new Byte[2];
            Read(buffer);
            value = BitConverter.ToInt16(buffer, 0);
        }
        public void Read(out Size value)
        {
            Int32 x, y; 
            Read(out x);
            Read(out y);
            value = new Size(x, y);
        }
        public void Read(out SizeF value)
        {
            Single x, y; 
            Read(out x);
            Read(out y);
            value = new SizeF(x, y);
        }
        /// <summary>
        /// Copies a block written by Write(Stream) into value: an Int64 byte count, then that many
        /// bytes, moved in pieces of up to 512. The loop ends when count reaches 0 or
        /// BaseStream.Read returns 0, and any bytes still owed then raise IOException. For count
        /// 1300 the pieces are 512, 512 and 276. With count 0 the first Read asks for 0 bytes,
        /// returns 0, and the method ends without error.
        /// </summary>
        public void Read(Stream value)
        {
            // Get Stream length
            Int64 count;
            Read(out count);

            // Read all data from the stream!    
            int readed;
            int size;
            byte[] buffer = new byte[512]; // This is buffer size!
            do 
            {                                
                if(count > buffer.Length) { size = buffer.Length; } else { size = (int)count; }
                readed = BaseStream.Read(buffer, 0, size);
                if(readed > 0) 
                {
                    value.Write(buffer, 0, readed);
                    count -= readed;
                }
            } 
            while((count != 0) && (readed != 0)); 

            if(count > 0)
            {
                throw new IOException("Can't read enough bytes!"); 
            }
        }
        /// <summary>
        /// Reads an Int32 count of UTF-8 bytes, not characters, then that many bytes. Zero gives
        /// String.Empty without reading further, and a negative count throws.
        /// </summary>
        public void Read(out String value)
        {            
            // Get string length
            Int32 length;
            Read(out length);

            if(length == 0) { value = String.Empty; return; }
            if(length > 0)
            {
                // Read string buffer
                byte[] buffer = ReadBuffer(length);
                value = Encoding.UTF8.GetString(buffer, 0, buffer.Length);                
            }
            else { throw new Exception("Readed string buffer length is under zero!"); }
        }
        public void Read(out UInt32 value)
        {
            Byte[] buffer = new Byte[4];
            Read(buffer);
            value = BitConverter.ToUInt32(buffer, 0);
        }
        public void Read(out UInt64 value)
        {
            Byte[] buffer = new Byte[8];
            Read(buffer);
            value = BitConverter.ToUInt64(buffer, 0);
        }
        public void Read(out UInt16 value)
        {
            Byte[] buffer = new Byte[2];
            Read(buffer);
            value = BitConverter.ToUInt16(buffer, 0);
        }
        /// <summary>
        /// Pass-through with no length prefix and no check: returns how many bytes the stream
        /// actually supplied, which may be fewer than count.
        /// </summary>
        public int Read(Byte[] buffer, int offset, int count) { return BaseStream.Read(buffer, offset, count); }

        public Bitmap ReadBitmap() { Bitmap value; Read(out value); return value; }
        public Boolean ReadBool() { Boolean value; Read(out value); return value; }
        public Byte ReadByte() { Byte value; Read(out value); return value; }
        public Char ReadChar() { Char value; Read(out value); return value; }
        public Color ReadColor() { Color value; Read(out value); return value; }
        public DateTime ReadDateTime() { DateTime value; Read(out value); return value; }
        public Double ReadDouble() { Double value; Read(out value); return value; }
        public Single ReadFloat() { Single value; Read(out value); return value; }
        public Guid ReadGuid() { Guid value; Read(out value); return value; }
        public Int32 ReadInt() { Int32 value; Read(out value); return value; }
        public Int64 ReadLong() { Int64 value; Read(out value); return value; }
        public Point ReadPoint() { Point value; Read(out value); return value; }
        public PointF ReadPointF() { PointF value; Read(out value); return value; }
        public Rectangle ReadRectangle() { Rectangle value; Read(out value); return value; }
        public RectangleF ReadRectangleF() { RectangleF value; Read(out value); return value; }
        public Int16 ReadShort() { Int16 value; Read(out value); return value; }
        public Size ReadSize() { Size value; Read(out value); return value; }
        public SizeF ReadSizeF() { SizeF value; Read(out value); return value; }
        /// <summary>
        /// Returns a new MemoryStream whose Position is left at its end after the copy, so the
        /// caller must set Position to 0 before reading it. On failure the partly filled stream is
        /// closed before the exception is thrown on.
        /// </summary>
        public Stream ReadStream() { Stream value = null; try { value = new MemoryStream(); Read(value); } catch(Exception e) { if(value != null) { value.Close(); } throw e; } return value; }
        public String ReadString() { String value; Read(out value); return value; }
        public UInt32 ReadUInt() { UInt32 value; Read(out value); return value; }
        public UInt64 ReadULong() { UInt64 value; Read(out value); return value; }
        public UInt16 ReadUShort() { UInt16 value; Read(out value); return value; }

        /// <summary>
        /// Returns every byte of the MemoryStream regardless of Position; any other stream type
        /// throws IOException.
        /// </summary>
        public Byte[] ToArray() 
        { 
            if(BaseStream is MemoryStream) { return (BaseStream as MemoryStream).ToArray(); }
            throw new IOException("BaseStream is not a memorystream!");
        }

        #endregion

        #region ----- Write Into Stream -----

        /// <summary>
        /// Encodes the image as PNG whatever its source format, then writes an Int32 byte count and
        /// the bytes. ToArray takes all of memory's contents.
        /// </summary>
        public void Write(Bitmap value)
        {
            if(value == null) { throw new ArgumentNullException("value"); }
            using(MemoryStream memory = new MemoryStream())
            {
                value.Save(memory, ImageFormat.Png);
                memory.Position = 0;
                
                byte[] buffer = memory.ToArray();
                Write(buffer.Length); // Buffer length
                Write(buffer); // Buffer data
            }
        }
        /// <summary>
        /// BitConverter gives a single byte, 1 or 0.
        /// </summary>
        public void Write(Boolean value)
        {
            Byte[] buffer = BitConverter.GetBytes(value);
            Write(buffer);
        }
        public void Write(Byte value)
        {
            Byte[] buffer = new Byte[1];
            buffer[0] = value;
            Write(buffer);
        }
        /// <summary>
        /// Writes raw bytes with no length prefix, so the reader must already know how many to
        /// expect.
        /// </summary>
        public void Write(Byte[] buffer)
        {
            if(buffer == null) { throw new ArgumentNullException("buffer"); }            
            BaseStream.Write(buffer, 0, buffer.Length);
        }
        public void Write(Char value)
        {
            Byte[] buffer = BitConverter.GetBytes(value);
            Write(buffer);
        }
        public void Write(Color value)
        {
            Write(value.ToArgb());
        }
        /// <summary>
        /// Stores only Ticks as 8 bytes; Kind is not kept.
        /// </summary>
        public void Write(DateTime value)
        {
            Write(value.Ticks);
        }
        public void Write(Double value)
        {
            Byte[] buffer = BitConverter.GetBytes(value);
            Write(buffer);
        }
        public void Write(Single value)
        {
            Byte[] buffer = BitConverter.GetBytes(value);
            Write(buffer);
        }
        public void Write(Guid value)
        {
            Byte[] buffer = value.ToByteArray();
            Write(buffer);
        }
        public void Write(Int32 value)
        {
            Byte[] buffer = BitConverter.GetBytes(value);
            Write(buffer);
        }
        public void Write(Int64 value)
        {
            Byte[] buffer = BitConverter.GetBytes(value);
            Write(buffer);
        }
        public void Write(Point value)
        {
            Write(value.X);
            Write(value.Y);
        }
        public void Write(PointF value)
        {
            Write(value.X);
            Write(value.Y);
        }
        public void Write(Rectangle value)
        {
            Write(value.Location);
            Write(value.Size);
        }
        public void Write(RectangleF value)
        {
            Write(value.Location);
            Write(value.Size);
        }
        public void Write(Int16 value)
        {
            Byte[] buffer = BitConverter.GetBytes(value);
            Write(buffer);
        }
        public void Write(Size value)
        {
            Write(value.Width);
            Write(value.Height);
        }
        public void Write(SizeF value)
        {
            Write(value.Width);
            Write(value.Height);
        }
        /// <summary>
        /// The prefix is the UTF-8 byte count, not the character count: "é" is one char but 2
        /// bytes, so 2 is written. An empty string writes only the 4-byte prefix 0.
        /// </summary>
        public void Write(String value)
        {
            if(value == null) { throw new ArgumentNullException("value"); }
            
            // String length
            Byte[] buffer = Encoding.UTF8.GetBytes(value);
            Write(buffer.Length);            
            if(buffer.Length > 0) { Write(buffer); }       
        }        
        public void Write(UInt32 value)
        {
            Byte[] buffer = BitConverter.GetBytes(value);
            Write(buffer);
        }
        public void Write(UInt64 value)
        {
            Byte[] buffer = BitConverter.GetBytes(value);
            Write(buffer);
        }
        public void Write(UInt16 value)
        {
            Byte[] buffer = BitConverter.GetBytes(value);
            Write(buffer);
        }
        /// <summary>
        /// Writes an Int64 prefix of the bytes left from value's current Position, then copies
        /// until value's Read returns 0, so value must support Length and Position. The prefix is
        /// what Read(Stream) uses to know how many bytes to take back.
        /// </summary>
        public void Write(Stream value)
        {
            if(value == null) { throw new ArgumentNullException("value"); }
            int readed;
            byte[] bytes = new byte[512];
            Write(value.Length - value.Position);
            while((readed = value.Read(bytes, 0, bytes.Length)) != 0)
            {
                Write(bytes, 0, readed);
            }
        }
        /// <summary>
        /// Checks that the range fits the buffer before writing: for a 6-byte buffer, offset 3 with
        /// count 5 reaches byte 8 and throws for offset. No length prefix is written.
        /// </summary>
        public void Write(Byte[] buffer, int offset, int count) 
        { 
            if(buffer == null) { throw new ArgumentNullException("buffer"); }
            if((count < 0) || (count > buffer.Length)) { throw new ArgumentOutOfRangeException("count"); }
            if((offset < 0) || (offset + count > buffer.Length)) { throw new ArgumentOutOfRangeException("offset"); }
            BaseStream.Write(buffer, offset, count); 
        }

        #endregion
    }

    #endregion
}
