/*
 * Serializable announcement of a file transfer. It carries the file's bare name and its length in
 * bytes, taken from a FileInfo or set through the properties.
 */
using System;
using System.IO;

namespace Common.Network.Broadcast
{
	[Serializable]
	public class FileTransferBegin
	{
		private string sFilename;
		private long lFileLength;

		public FileTransferBegin()
		{
			sFilename = "";
			lFileLength = 0;
		}

		public FileTransferBegin(FileInfo fileinfo)
		{
			// FileInfo.Name holds only the name, so the directory path is not part of the message.
			sFilename = fileinfo.Name;
			lFileLength = fileinfo.Length;
		}

		public string FileName
		{
			get { return sFilename; }
			set { sFilename = value; }
		}

		public long FileLength
		{
			get { return lFileLength; }
			set { lFileLength = value; }
		}
	}
}
