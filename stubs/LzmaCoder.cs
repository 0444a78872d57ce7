// Stand-in for the LZMA SDK's coders (SevenZip.Compression.LZMA.Encoder and Decoder), with only
// the members this library calls. It compresses with System.IO.Compression's Deflate: its stream
// is NOT LZMA's format, so it can only be read back by this Decoder. The 5 property bytes keep
// the SDK's layout ((pb * 5 + lp) * 9 + lc, then the dictionary size, little-endian).
using System;
using System.IO;
using System.IO.Compression;

namespace SevenZip.Compression.LZMA
{
    public class Encoder : ICoder, ISetCoderProperties, IWriteCoderProperties
    {
        int dictionarySize = 1 << 22, posStateBits = 2, litContextBits = 3, litPosBits = 0;
        CompressionLevel level = CompressionLevel.Optimal;

        public void SetCoderProperties(CoderPropID[] propIDs, object[] properties)
        {
            for (int i = 0; i < propIDs.Length; i++)
            {
                switch (propIDs[i])
                {
                    case CoderPropID.DictionarySize: dictionarySize = (int)properties[i]; break;
                    case CoderPropID.PosStateBits: posStateBits = (int)properties[i]; break;
                    case CoderPropID.LitContextBits: litContextBits = (int)properties[i]; break;
                    case CoderPropID.LitPosBits: litPosBits = (int)properties[i]; break;
                    case CoderPropID.Algorithm:
                        level = (int)properties[i] == 0 ? CompressionLevel.Fastest : CompressionLevel.Optimal;
                        break;
                }
            }
        }

        public void WriteCoderProperties(Stream outStream)
        {
            outStream.WriteByte((byte)((posStateBits * 5 + litPosBits) * 9 + litContextBits));
            for (int i = 0; i < 4; i++)
                outStream.WriteByte((byte)(dictionarySize >> (8 * i)));
        }

        /// <summary>Compresses inSize bytes of inStream (-1: to its end); outSize is not used.</summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            long read;
            using (DeflateStream deflate = new DeflateStream(outStream, level, true))
                read = Decoder.Copy(inStream, deflate, inSize);
            if (progress != null)
                progress.SetProgress(read, -1);
        }
    }

    public class Decoder : ICoder, ISetDecoderProperties
    {
        public void SetDecoderProperties(byte[] properties)
        {
            if (properties.Length < 5 || properties[0] >= 9 * 5 * 5)
                throw new ArgumentException("Invalid coder properties.", "properties");
        }

        /// <summary>
        /// Reads inSize compressed bytes (-1: to the end of inStream) and writes outSize bytes
        /// (-1: all there are); a stream that ends before outSize bytes throws.
        /// </summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            MemoryStream packed = new MemoryStream();
            long read = Copy(inStream, packed, inSize);
            packed.Position = 0;
            long written;
            using (DeflateStream inflate = new DeflateStream(packed, CompressionMode.Decompress))
                written = Copy(inflate, outStream, outSize);
            if (outSize >= 0 && written < outSize)
                throw new InvalidDataException("The compressed stream ends early.");
            if (progress != null)
                progress.SetProgress(read, written);
        }

        /// <summary>Copies size bytes (-1: to the end) and returns how many were copied.</summary>
        internal static long Copy(Stream from, Stream to, long size)
        {
            byte[] buffer = new byte[81920];
            long done = 0;
            int n;
            while ((size < 0 || done < size)
                && (n = from.Read(buffer, 0, size < 0 ? buffer.Length : (int)Math.Min(buffer.Length, size - done))) > 0)
            {
                to.Write(buffer, 0, n);
                done += n;
            }
            return done;
        }
    }
}
