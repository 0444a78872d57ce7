/*
 * Serializable reply that says whether an offered file transfer is taken; a new instance defaults
 * to refused.
 */
using System;

namespace Common.Network.Broadcast
{
	[Serializable]
	public class FileTransferAccept
	{
		private bool bAccepted;

		public FileTransferAccept()
		{
			bAccepted = false;
		}

		public FileTransferAccept(bool accepted)
		{
			bAccepted = accepted;
		}

		public bool IsAccepted
		{
			get { return bAccepted; }
			set { bAccepted = value; }
		}
	}
}
