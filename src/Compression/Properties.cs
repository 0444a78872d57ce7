using SevenZip;
using SevenZip.Compression.LZMA;

namespace Common.Compression
{
    /// <summary>
    /// The LZMA coder settings a Compressor applies to its encoder, and a Decompressor to its
    /// decoder when the stream carries no property bytes.
    /// </summary>
    public class Properties
    {
        CoderPropID[] propIDs = 
        {
            CoderPropID.DictionarySize,
            CoderPropID.PosStateBits,
            CoderPropID.LitContextBits,
            CoderPropID.LitPosBits,
            CoderPropID.Algorithm,
            CoderPropID.NumFastBytes,
            CoderPropID.MatchFinder,
            CoderPropID.EndMarker
        };
        object[] properties = 
        {
            1 << 23,
            2,
            3,
            0,
            2,
            128,
            "bt4",
            false
        };

        public Properties()
        {
        }

        public void Set(Encoder encoder)
        {
            encoder.SetCoderProperties(propIDs, properties);
        }

        /// <summary>
        /// Hands the decoder the same property bytes an encoder with these settings writes.
        /// </summary>
        public void Set(Decoder decoder)
        {
            Encoder encoder = new Encoder();
            Set(encoder);
            using (System.IO.MemoryStream bytes = new System.IO.MemoryStream())
            {
                encoder.WriteCoderProperties(bytes);
                decoder.SetDecoderProperties(bytes.ToArray());
            }
        }
    }
}
