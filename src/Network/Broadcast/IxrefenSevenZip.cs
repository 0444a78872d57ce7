/*
 * Compresses and decompresses streams with the LZMA coder. Encode writes the 5-byte coder
 * properties, the 8-byte little-endian uncompressed length and then the compressed data. Decode
 * reads that same header back and decodes exactly the recorded length. Both sides use fixed
 * settings, so nothing is negotiated.
 */
using System;
using SevenZip.Compression.LZMA;
using SevenZip;
using System.IO;

namespace Common.Network.Broadcast
{
	public class IxrefenSevenZip
	{
		/// <summary>
		/// Paired by position with properties below: each ID takes the value at the same index. For
		/// example, DictionarySize gets 1 &lt;&lt; 23, which is 8,388,608 bytes.
		/// </summary>
		static CoderPropID[] propIDs = 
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
		static object[] properties = 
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

		public static void Encode(Stream from, Stream to)
		{
			Encoder encoder = new Encoder();
			encoder.SetCoderProperties(propIDs, properties);
			encoder.WriteCoderProperties(to);
			// The whole length of from is recorded, so from must be seekable and positioned at its
			// start.
			Int64 fileSize = from.Length;
			for (int i = 0; i < 8; i++)
			{
				to.WriteByte((Byte)(fileSize >> (8 * i)));
			}
			encoder.Code(from, to, -1, -1, null);
		}

		public static void Decode(Stream from, Stream to)
		{
			Decoder decoder = new Decoder();
			byte[] decoderProperties = new byte[5];
			from.Read(decoderProperties, 0, decoderProperties.Length);

			long outSize = 0;
			int i, value;
			for (i = 0; i < 8; i++)
			{
				value = from.ReadByte();
				if (value < 0)
					throw new IOException();
				outSize |= ((long)(byte)value) << (8 * i);
			}
			decoder.SetDecoderProperties(decoderProperties);
			// Everything after the 13-byte header is taken as compressed input.
			long inSize = from.Length - from.Position;
			decoder.Code(from, to, inSize, outSize, null);
		}
	}
}
