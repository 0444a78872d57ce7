/*
 * Framed socket whose messages are whole objects. SendSerialized turns an object into
 * BinaryFormatter bytes and hands them to the base Send as one frame. ReceiveSerialized takes the
 * next complete frame from the base Receive and deserializes it. The raw byte Receive and Send
 * overrides throw, so callers use the serialized pair.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Common.Network.Broadcast
{
	class IxrefenBinaryFormattedSocket : IxrefenSocket
	{
		private BinaryFormatter bfSerializer;

		public IxrefenBinaryFormattedSocket(Control owner): base(owner)
		{
			// Only the types the messages carry are read from the peer.
			bfSerializer = new BinaryFormatter();
			bfSerializer.Binder = new Common.Network.Formatters.NetworkTypeBinder();
		}

		public override byte[] Receive()
		{
			throw new NotSupportedException();
		}

		public object ReceiveSerialized()
		{
			if (IsDisposed)
			{
				throw (new ObjectDisposedException("IxrefenSocket"));
			}

			object objectSerialized = null;
			// The base Receive returns null until a full frame is buffered; this method then
			// returns null too.
			byte[] aBytes = base.Receive();
			if ((aBytes != null) && (aBytes.Length > 0))
			{
				MemoryStream streamSerialized = new MemoryStream(aBytes);
				streamSerialized.Seek(0, SeekOrigin.Begin);
				try
				{
					objectSerialized = bfSerializer.Deserialize(streamSerialized);
				}
				catch (Exception exception)
				{
					// A frame that fails to deserialize is reported and null is returned.
					// SignalError rethrows when no OnError handler is attached.
					SignalError(exception);
				}
				finally
				{
					streamSerialized.Close();
				}
			}
			return objectSerialized;
		}

		public override bool Send(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}

		public bool SendSerialized(object classObject)
		{
			if (IsDisposed)
			{
				throw (new ObjectDisposedException("IxrefenSocket"));
			}

			if (classObject == null)
			{
				throw (new ArgumentNullException("classObject"));
			}

			// Value types are rejected here; strings and arrays pass because they are classes.
			if (!classObject.GetType().IsClass)
			{
				throw (new ArgumentOutOfRangeException("classObject", "not a class"));
			}
			bool result = false;

			MemoryStream streamToSend = new MemoryStream();
			try
			{
				bfSerializer.Serialize(streamToSend, classObject);
				streamToSend.Seek(0, SeekOrigin.Begin);
				if (streamToSend.Length > 0)
				{
					byte[] aBytes = streamToSend.ToArray();
					// The base Send adds the 8-byte length and queues the bytes. result is true
					// only when that call started a socket send, not when the frame only waits
					// behind an earlier one.
					result = base.Send(aBytes, 0, aBytes.Length);
				}
				// An Image is disposed once serialized, so the caller must not use it after
				// sending.
				if (classObject is Image)
				{
					((Image)classObject).Dispose();
				}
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
