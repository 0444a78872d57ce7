using System;
using SevenZip.Compression.LZMA;
using SevenZip;
using System.IO;

namespace Common.Network.Broadcast
{
	public class IxrefenSevenZip
	{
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

		public static void Encode(Stream s1, Stream s2)
		{
			Encoder encoder = new Encoder();
			encoder.SetCoderProperties(propIDs, properties);
			encoder.WriteCoderProperties(s2);
			Int64 fileSize = s1.Length;
			for (int i = 0; i < 8; i++)
			{
				s2.WriteByte((Byte)(fileSize >> (8 * i)));
			}
			encoder.Code(s1, s2, -1, -1, null);
		}

		public static void Decode(Stream From, Stream To)
		{
			Decoder decoder = new Decoder();
			byte[] B = new byte[5];
			From.Read(B, 0, B.Length);

			long T = 0;
			int N, BB;
			for (N = 0; N < 8; N++)
			{
				BB = From.ReadByte();
				if (BB < 0)
					throw new IOException();
				T |= ((long)(byte)BB) << (8 * N);
			}
			decoder.SetDecoderProperties(B);
			long fLength = From.Length - From.Position;
			decoder.Code(From, To, fLength, T, null);
		}
	}
}
