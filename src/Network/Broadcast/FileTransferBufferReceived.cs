/*
 * Empty serializable marker; its type alone is the message.
 */
using System;

namespace Common.Network.Broadcast
{
	[Serializable()]
	public class FileTransferBufferReceived
	{
		public FileTransferBufferReceived()
		{

		}
	}
}
