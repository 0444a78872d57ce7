/*
 * Gzip-compresses a byte array in memory and returns the compressed bytes.
 */
using System.IO;
using System.IO.Compression;

namespace Common.SCO
{
    public static class GZipper
    {
        public static byte[] Compress(byte[] data)
        {
            using (MemoryStream output = new MemoryStream())
            {
                using (GZipStream zip = new GZipStream(output, CompressionMode.Compress))
                {
                    zip.Write(data, 0, data.Length);
                }
                // ToArray is called only after the GZipStream is disposed, because disposing
                // writes its last block and trailer into output.
                return output.ToArray();
            }
        }
    }
}
