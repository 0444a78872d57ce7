using System.IO;

namespace Common.Helpers
{
    public class TempFile
    {
        public static string WriteFile(Stream stream)
        {
            if (stream == null) return string.Empty;

            // GetTempFileName creates a file and is used only for its directory; it is deleted
            // here. Cutting the last 10 characters removes the file name, which is assumed to be
            // 10 characters long.
            string filename = Path.GetTempFileName();
            try { File.Delete(filename); } catch { }
            filename = filename.Substring(0, filename.Length - 10) + System.Guid.NewGuid() + ".temp";
            FileStream outstream = new FileStream(filename, FileMode.Create, FileAccess.Write);
            byte[] contents = new byte[stream.Length];
            // A single Read call is assumed to fill the buffer, and reading starts at the stream's
            // current position.
            stream.Read(contents, 0, contents.Length);
            try
            {
                outstream.Write(contents, 0, contents.Length);
            }
            catch (IOException) { }
            finally { outstream.Close(); }
            return filename;
        }

        public static string WriteFile(byte[] data)
        {
            string filename = Path.GetTempFileName();
            try { File.Delete(filename); } catch { }
            filename = filename.Substring(0, filename.Length - 10) + System.Guid.NewGuid() + ".temp";
            FileStream outstream = new FileStream(filename, FileMode.Create, FileAccess.Write);
            try
            {
                outstream.Write(data, 0, data.Length);
            }
            catch (IOException) { }
            finally { outstream.Close(); }
            return filename;
        }
    }
}
