using System;
using System.Text;
using System.IO;

namespace SevenZip
{
	/// <summary>
	/// Called during coding with byte counts so far; -1 means the count is unknown.
	/// </summary>
	public interface ICodeProgress
	{
		/// <summary>
		/// Callback progress.
		/// </summary>
		/// <param name="inSize">
		/// Processed input size. -1 means unknown value.
		/// </param>
		/// <param name="outSize">
		/// Processed output size. -1 means unknown value.
		/// </param>
		void SetProgress(long inSize, long outSize);
	};

    /// <summary>
	/// Provides the fields that represent properties idenifiers for compressing.
	/// </summary>
	public enum CoderPropID
	{
		/// <summary>
		/// Specifies size of dictionary.
		/// </summary>
		DictionarySize = 0x0400,
		/// <summary>
		/// Specifies size of memory for PPM*.
		/// </summary>
		UsedMemorySize,
		/// <summary>
		/// Specifies order for PPM methods.
		/// </summary>
		Order,
		/// <summary>
		/// Specifies number of postion state bits for LZMA (0 <= x <= 4).
		/// </summary>
		PosStateBits = 0x0440,
		/// <summary>
		/// Specifies number of literal context bits for LZMA (0 <= x <= 8).
		/// </summary>
		LitContextBits,
		/// <summary>
		/// Specifies number of literal position bits for LZMA (0 <= x <= 4).
		/// </summary>
		LitPosBits,
		/// <summary>
		/// Specifies number of fast bytes for LZ*.
		/// </summary>
		NumFastBytes = 0x0450,
		/// <summary>
		/// Specifies match finder. LZMA: "BT2", "BT4".
		/// </summary>
		MatchFinder,
		/// <summary>
		/// Specifies number of passes.
		/// </summary>
		NumPasses = 0x0460,
		/// <summary>
		/// Specifies the compression algorithm.
		/// </summary>
		Algorithm = 0x0470,
		/// <summary>
		/// Specifies multithreaded mode.
		/// </summary>
		MultiThread = 0x0480,
		/// <summary>
		/// Specifies mode with end marker.
		/// </summary>
		EndMarker = 0x0490
	}

	#region Coder/Decoder interfaces
	/// <summary>
	/// Provides the fields that represent coding properties.
	/// </summary>
	public interface ISetCoderProperties
	{
		/// <summary>
		/// propIDs and properties are parallel arrays; entry i of one belongs to entry i of the
		/// other.
		/// </summary>
		void SetCoderProperties(CoderPropID[] propIDs, object[] properties);
	}

	/// <summary>
	/// Provides the fields that represent coding for decoder properties.
	/// </summary>
	public interface ISetDecoderProperties
	{
		/// <summary>
		/// Sets decoding properties;
		/// </summary>
		/// <param name="properties">
		/// Array of property identifiers.
		/// </param>
		void SetDecoderProperties(byte[] properties);
	}

	/// <summary>
	/// Writes the properties a decoder will later receive through SetDecoderProperties.
	/// </summary>
	public interface IWriteCoderProperties
	{
		void WriteCoderProperties(Stream outStream);
	}

	/// <summary>
	/// Passing -1 for a size means it is not known in advance.
	/// </summary>
	public interface ICoder
	{
		/// <summary>
		/// Codes streams.
		/// </summary>
		/// <param name="inStream">
		/// input Stream.
		/// </param>
		/// <param name="outStream">
		/// output Stream.
		/// </param>
		/// <param name="inSize">
		/// input Size. -1 if unknown.
		/// </param>
		/// <param name="outSize">
		/// output Size. -1 if unknown.
		/// </param>
		/// <param name="progress">
		/// callback progress reference.
		/// </param>
		/// <exception cref="SevenZip.DataErrorException">
		/// if input stream is not valid
		/// </exception>
		void Code(Stream inStream, Stream outStream,	Int64 inSize, Int64 outSize, ICodeProgress progress);
	};

	#endregion
}
