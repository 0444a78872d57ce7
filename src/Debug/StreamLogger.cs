/*
 * Keeps a log in memory. Write stamps each line with the current local time to the millisecond,
 * flushes it into a memory stream, and raises onLogUpdate with the stamped line and a newline.
 * ToString decodes the whole stream back to text.
 */
namespace Common.Debug
{
    using System;
    using System.IO;
    using System.Text;

    public class StreamLogger : IDisposable
    {
        private MemoryStream stream;
        private StreamWriter writer;
        private Encoding encoding;

        public StreamLogger(Encoding encoding)
        {
            this.encoding = encoding;
            this.stream = new MemoryStream();
            this.writer = new StreamWriter(this.stream, this.encoding);
        }

        public void Write(string text)
        {
            string s = FormattedDate() + text;
            this.writer.WriteLine(s);
            // Flushing after every line keeps the stream complete, so ToString can read it at any
            // time.
            this.writer.Flush();

            if (this.onLogUpdate != null)
            {
                this.onLogUpdate(this, s + Environment.NewLine);
            }
        }

        public override string ToString()
        {
            // Read back through a StreamReader, which drops the byte order mark the writer put first.
            return new StreamReader(new MemoryStream(stream.ToArray()), encoding).ReadToEnd();
        }

        private string FormattedDate()
        {
            return DateTime.Now.ToString("[HH:mm:ss:fff] ");
        }

        public event LogUpdate onLogUpdate;

        #region IDisposable Members

        /// <summary>
        /// Disposes the writer before the stream it wraps.
        /// </summary>
        public void Dispose()
        {
            this.writer.Dispose();
            this.stream.Dispose();
        }

        #endregion
    }

}
