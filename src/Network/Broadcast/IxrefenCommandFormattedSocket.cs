/*
 * Framed socket that exchanges named commands with an optional byte payload. SendCmd writes an
 * 8-byte length, the ASCII command, another 8-byte length and the payload, and sends it all as one
 * base frame. On each OnDataReceived the socket drains every complete frame, splits it back into
 * command and payload, and raises OnCommandReceived. For example, SendCmd("GO", three bytes)
 * builds 8+2+8+3 = 21 bytes, and the base adds its own 8-byte header. The raw Receive and Send
 * overrides throw.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Common.Network.Sockets;

namespace Common.Network.Broadcast
{
	class IxrefenCommandFormattedSocket : IxrefenSocket
	{
		public delegate void CommandReceived(object sender, IxrefenCommandEventArgs cea);

		public event CommandReceived OnCommandReceived;

		public IxrefenCommandFormattedSocket(Control owner) : base(owner)
		{
			OnDataReceived += new DataReceived(ProcessAvailableData);
		}

		protected void ProcessAvailableData(object sender, IxrefenSocketErrorEventArgs seea)
		{
			byte[] byCommand;
			// The loop runs until base.Receive returns null, so several frames that arrive in one
			// read are all handled.
			while ((byCommand = base.Receive()) != null)
			{
				string strCommand = "";

				MemoryStream streamSerialized = new MemoryStream(byCommand);
				try
				{
					// Parsing mirrors SendCmd: length, ASCII text, length, payload.
					long lStringBufferLength = ReadLong(streamSerialized);
					byte[] byString = new byte[lStringBufferLength];
					streamSerialized.Read(byString, 0, (int)lStringBufferLength);
					strCommand = System.Text.Encoding.ASCII.GetString(byString);

					long lBufferLength = ReadLong(streamSerialized);
					if (lBufferLength > 0)
					{
						byCommand = new byte[lBufferLength];
						streamSerialized.Read(byCommand, 0, (int)lBufferLength);
					}
					else
					{
						// An empty payload is passed on as null, not as an empty array.
						byCommand = null;
					}
				}
				catch (Exception exception)
				{
					// After a parse error the event below still fires, with whatever strCommand
					// and byCommand hold at that point.
					SignalError(exception);
				}
				finally
				{
					streamSerialized.Close();
				}
				if (OnCommandReceived != null)
				{
					IxrefenCommandEventArgs ixrefenEventArgs = new IxrefenCommandEventArgs(strCommand, byCommand);
					OnCommandReceived(this, ixrefenEventArgs);
				}
			}
		}

		public override byte[] Receive()
		{
			throw new NotSupportedException();
		}

		public override bool Send(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}

		public bool SendCmd(string command, byte[] buffer)
		{
			if (IsDisposed)
			{
				throw (new ObjectDisposedException("IxrefenSocket"));
			}

			bool result = false;
			MemoryStream streamToSend = new MemoryStream();
			try
			{
				byte[] byString = System.Text.Encoding.ASCII.GetBytes(command);
				WriteLong(streamToSend, byString.Length);
				streamToSend.Write(byString, 0, byString.Length);

				if (buffer != null)
				{
					WriteLong(streamToSend, buffer.Length);
					if (buffer.Length > 0)
					{
						streamToSend.Write(buffer, 0, buffer.Length);
					}
				}
				else
				{
					// A null buffer is written as length zero, so the receiver sees it the same as
					// an empty one.
					WriteLong(streamToSend, 0);
				}
				streamToSend.Position = 0;
				byte[] aBytes = streamToSend.ToArray();
				result = base.Send(aBytes, 0, aBytes.Length);
			}
			catch (Exception exception)
			{
				SignalError(exception);
			}
			finally
			{
				streamToSend.Close();
			}
			return result;
		}
	}
}
