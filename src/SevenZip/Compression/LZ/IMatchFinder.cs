/*
 * Internal LZ contracts. An input window binds, initialises and releases a stream and answers
 * byte, match-length and available-byte queries. A match finder extends it with Create sizing,
 * GetMatches filling a distances array, and Skip.
 */
using System.IO;

namespace SevenZip.Compression.LZ
{
	internal interface IInWindowStream
	{
		void SetStream(Stream inStream);
		void Init();
		void ReleaseStream();
		byte GetIndexByte(int index);
		uint GetMatchLen(int index, uint distance, uint limit);
		uint GetNumAvailableBytes();
	}

	internal interface IMatchFinder : IInWindowStream
	{
		void Create(uint historySize, uint keepAddBufferBefore, uint matchMaxLen, uint keepAddBufferAfter);
		uint GetMatches(uint[] distances);
		void Skip(uint num);
	}
}
