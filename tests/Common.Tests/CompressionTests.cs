/*
 * Round-trip tests for the compression layer. Each test builds repetitive ASCII text with Sample
 * and compresses it through one API: byte arrays, streams, the Begin/End pairs, IxrefenSevenZip or
 * NetworkPacketParser. It then decompresses the result and compares the bytes. Compressor and
 * Decompressor are always created as a pair, and each Write flag on the Compressor is set to the
 * same value as the matching Read flag on the Decompressor.
 */
using System;
using System.IO;
using System.Text;
using Common.Compression;
using Common.Network.Broadcast;
using Common.Network.Packets;
using Xunit;

namespace Common.Tests
{
    public class CompressionTests
    {
        /// <summary>
        /// Lines look like "Train 7 passes signal 1". The first number is (i * 7) % 113, so it
        /// cycles through 113 values (i = 20 gives 140 % 113 = 27), and the text repeats enough to
        /// shrink well.
        /// </summary>
        static byte[] Sample(int lines)
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < lines; i++)
                text.Append("Train ").Append(i * 7 % 113).Append(" passes signal ").Append(i).Append('\n');
            return Encoding.ASCII.GetBytes(text.ToString());
        }

        [Fact]
        public void CompressorAndDecompressorRoundTrip()
        {
            byte[] data = Sample(400);
            // The first pass writes the compressed length and leaves out the decoder properties.
            // The second pass does the reverse.
            foreach (bool switched in new[] { false, true })
            {
                using (Compressor c = new Compressor())
                using (Decompressor d = new Decompressor())
                {
                    c.WriteCompressedLength = d.ReadCompressedLength = switched;
                    c.WriteDecoderBytes = d.ReadDecoderProperties = !switched;

                    byte[] packed = c.Compress(data);
                    // The sample is repetitive enough that packing must at least halve it.
                    Assert.True(packed.Length < data.Length / 2);
                    Assert.Equal(data, d.Decompress(packed));

                    MemoryStream to = new MemoryStream(), back = new MemoryStream();
                    c.Compress(new MemoryStream(data), to);
                    to.Position = 0;
                    d.Decompress(to, back);
                    Assert.Equal(data, back.ToArray());

                    // The async chain works like this: the compress callback ends compression and
                    // starts decompression, and the decompress callback posts the result. Take
                    // blocks the test thread until that result arrives. A failed EndCompress feeds
                    // a one-byte array on, and a failed EndDecompress posts null, so an error
                    // fails Assert.Equal instead of leaving Take waiting.
                    BlockingQueue<byte[]> done = new BlockingQueue<byte[]>();
                    c.BeginCompress(data, s =>
                    {
                        byte[] b;
                        try { c.EndCompress(s, out b); }
                        catch { b = null; }
                        d.BeginDecompress(b ?? new byte[1], s2 =>
                        {
                            byte[] r = null;
                            try { d.EndDecompress(s2, out r); } catch { }
                            done.Add(r);
                        }, null);
                    }, null);
                    Assert.Equal(data, done.Take());

                    // Exceptions are swallowed so that done always gets an entry. A failure then
                    // shows up as wrong contents.
                    MemoryStream ato = new MemoryStream(), aback = new MemoryStream();
                    c.BeginCompress(new MemoryStream(data), ato, s =>
                    {
                        try { c.EndCompress(s); } catch { }
                        ato.Position = 0;
                        d.BeginDecompress(ato, aback, s2 =>
                        {
                            try { d.EndDecompress(s2); } catch { }
                            done.Add(aback.ToArray());
                        }, "state");
                    }, null);
                    Assert.Equal(data, done.Take());
                }
            }
        }

        [Fact]
        public void CompressedLengthLetsBlocksFollowEachOther()
        {
            byte[] first = Sample(50), second = Encoding.ASCII.GetBytes("short tail");
            using (Compressor c = new Compressor { WriteCompressedLength = true })
            using (Decompressor d = new Decompressor { ReadCompressedLength = true })
            {
                // Two blocks are written back to back into one stream. With the stored length,
                // each Decompress call reads exactly one block and leaves the position at the next
                // one, ending at the stream's end.
                MemoryStream to = new MemoryStream();
                c.Compress(new MemoryStream(first), to);
                c.Compress(new MemoryStream(second), to);
                to.Position = 0;
                MemoryStream a = new MemoryStream(), b = new MemoryStream();
                d.Decompress(to, a);
                d.Decompress(to, b);
                Assert.Equal(first, a.ToArray());
                Assert.Equal(second, b.ToArray());
                Assert.Equal(to.Length, to.Position);

                // Over older, longer contents the stored length still covers only the new block.
                to.Position = 0;
                c.Compress(new MemoryStream(second), to);
                // end marks where the rewritten block stops. The bytes after it are left over from
                // the two earlier blocks.
                long end = to.Position;
                to.Position = 0;
                d.Decompress(to, b = new MemoryStream());
                Assert.Equal(second, b.ToArray());
                // Decompression must stop at end and must not run on into the old bytes.
                Assert.Equal(end, to.Position);
            }
        }

        [Fact]
        public void SevenZipEncodeThenDecode()
        {
            byte[] data = Sample(300);
            MemoryStream packed = new MemoryStream(), back = new MemoryStream();
            IxrefenSevenZip.Encode(new MemoryStream(data), packed);
            // The seven-zip helper must also at least halve the repetitive sample.
            Assert.True(packed.Length < data.Length / 2);
            packed.Position = 0;
            IxrefenSevenZip.Decode(packed, back);
            Assert.Equal(data, back.ToArray());
        }

        [Fact]
        public void PacketParserCompressesOnlyLongBuffersAfterFirstSend()
        {
            byte[] big = Sample(100), small = Encoding.ASCII.GetBytes("hello");
            using (Compressor c = new Compressor())
            using (Decompressor d = new Decompressor())
            {
                // With false as the last argument, a long buffer is sent compressed and flagged 1
                // in its first byte.
                byte[] sent = NetworkPacketParser.Compress(big, c, false);
                Assert.Equal(1, sent[0]);
                Assert.True(sent.Length < big.Length / 2);
                Assert.Equal(big, NetworkPacketParser.Decompress(sent, d));

                // With true, the same buffer goes out flagged 0, and Decompress still restores it.
                sent = NetworkPacketParser.Compress(big, c, true);
                Assert.Equal(0, sent[0]);
                Assert.Equal(big, NetworkPacketParser.Decompress(sent, d));

                sent = NetworkPacketParser.Compress(small, c, false);
                // A 5-byte buffer is sent uncompressed as flag 0, then its length 5 as four
                // little-endian bytes, then the bytes themselves.
                Assert.Equal(new byte[] { 0, 5, 0, 0, 0, (byte)'h', (byte)'e', (byte)'l', (byte)'l', (byte)'o' }, sent);
                Assert.Equal(small, NetworkPacketParser.Decompress(sent, d));
            }
        }
    }
}
