using System.IO;

namespace Common.Helpers
{
    public class TempFile
    {
        public static string WriteFile(Stream stream)
        {
            if (stream == null) return string.Empty;

            // GetTempFileName creates a file and is used only for its directory; it is deleted
            // here and a new file name is put in that directory.
            string filename = Path.GetTempFileName();
            try { File.Delete(filename); } catch { }
            filename = Path.Combine(Path.GetDirectoryName(filename), System.Guid.NewGuid() + ".temp");
            FileStream outstream = new FileStream(filename, FileMode.Create, FileAccess.Write);
            byte[] contents = new byte[stream.Length];
            // Reads from the stream's current position until its end, as Read may return fewer
            // bytes per call.
            int length = 0, read;
            while (length < contents.Length && (read = stream.Read(contents, length, contents.Length - length)) > 0)
                length += read;
            try
            {
                outstream.Write(contents, 0, length);
            }
            catch (IOException) { outstream.Close(); File.Delete(filename); throw; }
            finally { outstream.Close(); }
            return filename;
        }

        public static string WriteFile(byte[] data)
        {
            string filename = Path.GetTempFileName();
            try { File.Delete(filename); } catch { }
            filename = Path.Combine(Path.GetDirectoryName(filename), System.Guid.NewGuid() + ".temp");
            FileStream outstream = new FileStream(filename, FileMode.Create, FileAccess.Write);
            try
            {
                outstream.Write(data, 0, data.Length);
            }
            catch (IOException) { outstream.Close(); File.Delete(filename); throw; }
            finally { outstream.Close(); }
            return filename;
        }
    }
}
