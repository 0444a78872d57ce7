/*
 * Serializable chunk of file data: a byte array and the count of its leading bytes that hold data.
 */
using System;

namespace Common.Network.Broadcast
{
	[Serializable]
	public class FileTransferBuffer
	{
		private byte[] bBuffer;
		/// <summary>
		/// Number of valid bytes at the start of bBuffer; it may be less than the array length.
		/// </summary>
		private int iBytesInBuffer;

		public FileTransferBuffer()
		{
			bBuffer = null;
		}

		public FileTransferBuffer(int buffersize)
		{
			// A size of zero or less leaves the buffer null instead of allocating an empty array.
			if (buffersize > 0)
			{
				bBuffer = new byte[buffersize];
			}
			else
			{
				bBuffer = null;
			}
			iBytesInBuffer = 0;
		}

		public byte[] Buffer
		{
			get { return bBuffer; }
			set { bBuffer = value; }
		}

		public int BytesInBuffer
		{
			get { return iBytesInBuffer; }
			set { iBytesInBuffer = value; }
		}
	}
}
