using System.IO;

namespace Common.Helpers
{
    public class MemoryStream : System.IO.MemoryStream
    {
        public MemoryStream()
        {
        }

        public MemoryStream(byte[] buffer) : base(buffer)
        {
        }

        public MemoryStream(byte[] buffer, bool writable) : base(buffer, writable)
        {
        }

        /// <summary>
        /// Writes what is left of the stream at the current position.
        /// </summary>
        public void ReadFrom(Stream stream)
        {
            stream.CopyTo(this);
        }
    }
}
