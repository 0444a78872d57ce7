/*
 * Event data for one received command: its ASCII command string and the payload bytes, which are
 * null when the frame carried none.
 */
using System;

namespace Common.Network.Broadcast
{
	class IxrefenCommandEventArgs : System.EventArgs
	{
		#region Members

		private string sCommand;
		private byte[] bBuffer;

		#endregion
		#region Constructor/Destructor

		public IxrefenCommandEventArgs(string command, byte[] buffer)
		{
			sCommand = command;
			bBuffer = buffer;
		}

		#endregion
		#region Implementation

		public byte[] Buffer
		{
			get { return bBuffer; }
		}

		public string Command
		{
			get { return sCommand; }
		}

		#endregion
	}
}
