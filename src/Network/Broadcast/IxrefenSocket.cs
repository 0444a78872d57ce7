/*
 * Event-driven TCP connection that sends and receives frames, each prefixed with an 8-byte length,
 * over asynchronous socket calls. One shared state object holds the socket, address, port,
 * connection state and the incoming and outgoing buffers; it is guarded by its Locker and passed
 * to every callback. Connect resolves DNS, then connects and starts receiving. Listen binds and
 * accepts, offering each new socket through OnSessionAvailable, and Accept adopts such a socket.
 * Received bytes pile up until Receive cuts off a full frame, and Send appends frames that
 * SendCallback drains. Events are raised on the owner control's thread.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using Common.Network.Sockets;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;


namespace Common.Network.Broadcast
{
	class IxrefenSocket : IDisposable
	{
		public delegate void DataReceived(object sender, IxrefenSocketErrorEventArgs e);
		public delegate void DataSended(object sender, IxrefenSocketErrorEventArgs e);
		public delegate void Error(object sender, IxrefenSocketErrorEventArgs e);
		public delegate void SessionAvailable(object sender, IxrefenSocketAcceptEventArgs e);
		public delegate void SessionClosed(object sender, IxrefenSocketErrorEventArgs e);
		public delegate void SessionConnected(object sender, IxrefenSocketErrorEventArgs e);
		public delegate void StateChanged(object sender, IxrefenSocketStateChangedEventArgs e);
		/// <summary>
		/// Private delegates let the Signal methods re-post themselves onto the owner control's
		/// thread.
		/// </summary>
		private delegate void ReInvoke(Exception exception);
		private delegate void ReInvokeSessionAvailable(IxrefenSocketAcceptEventArgs e);
		private delegate void ReInvokeStateChanged(IxrefenSocketState oldstate, IxrefenSocketState newstate);

		public event DataReceived OnDataReceived;

		public event DataSended OnDataSended;

		public event Error OnError;

		public event SessionAvailable OnSessionAvailable;

		public event SessionClosed OnSessionClosed;

		public event SessionConnected OnSessionConnected;

		public event StateChanged OnStateChanged;



		#region Members

		/// <summary>
		/// Shared connection state; every asynchronous call receives this same object as its
		/// AsyncState.
		/// </summary>
		private IxrefenSocketAsyncState sasState;
		private bool bDisposed;
		/// <summary>
		/// Control whose thread the events are raised on, through Invoke or BeginInvoke.
		/// </summary>
		private Control coOwner;

		#endregion

		#region Constructor/Destructor

		public IxrefenSocket(Control owner)
		{
			bDisposed = false;
			if (owner == null)
			{
				// Without an owner, a bare control is created on the calling thread. CreateControl
				// gives it a handle so that InvokeRequired and Invoke work.
				coOwner = new Control();
				coOwner.CreateControl();
			}
			else
			{
				coOwner = owner;
			}
			sasState = new IxrefenSocketAsyncState(4095);
		}

		/// <summary>
		/// The finalizer calls Dispose(false), which releases nothing; only Dispose() disposes the
		/// shared state.
		/// </summary>
		~IxrefenSocket()
		{
			Dispose(false);
		}
		#endregion

		#region Implementation

		public void Accept(Socket socket)
		{
			if (IsDisposed)
			{
				throw (new ObjectDisposedException("IxrefenSocket"));
			}

			// Any current socket is closed, and the message loop is pumped until the state reaches
			// Closed. SignalSessionClosed sets that state on the owner's thread, so this wait
			// needs DoEvents when Accept runs on that thread.
			Close();
			while (State != IxrefenSocketState.Closed)
			{
				Application.DoEvents();
			}

			try
			{
				lock (sasState.Locker)
				{
					sasState.Reset();
					sasState.Socket = socket;
					// Address and Port record the remote peer, not the local endpoint.
					sasState.Address = IPAddress.Parse(((IPEndPoint)sasState.Socket.RemoteEndPoint).Address.ToString()).ToString();
					sasState.Port = ((IPEndPoint)sasState.Socket.RemoteEndPoint).Port;
					sasState.Socket.BeginReceive(sasState.IncomingBuffer, 0, sasState.IncomingBuffer.Length,
						SocketFlags.None, new AsyncCallback(ReceiveCallback), sasState);
				}
				// ChangeState takes the lock itself and raises StateChanged after releasing it.
				ChangeState(sasState, IxrefenSocketState.Connected);
			}
			catch (Exception exception)
			{
				SignalError(exception);
			}
		}

		/// <summary>
		/// Each accepted socket, or the accept error, is offered through SignalSessionAvailable.
		/// The next BeginAccept is queued only after a successful accept, so a listener keeps
		/// accepting until the first failure.
		/// </summary>
		private void AcceptCallback(IAsyncResult arResult)
		{
			IxrefenSocketAsyncState sasAsyncState = (IxrefenSocketAsyncState)arResult.AsyncState;
			Exception exception = null;
			Socket clientSocket = null;

			try
			{
				clientSocket = sasAsyncState.Socket.EndAccept(arResult);
			}
			catch (Exception arException)
			{
				exception = arException;
			}

			IxrefenSocketAcceptEventArgs aSeaAcceptEventArgs = new IxrefenSocketAcceptEventArgs(clientSocket, exception);
			SignalSessionAvailable(aSeaAcceptEventArgs);

			if (exception == null)
			{
				try
				{
					sasAsyncState.Socket.BeginAccept(new AsyncCallback(AcceptCallback), sasAsyncState);
				}
				catch (Exception exception2)
				{
					SignalError(exception2);
					ChangeState(sasAsyncState, IxrefenSocketState.Closed);
				}
			}
		}

		public string Address
		{
			get
			{
				if (IsDisposed)
				{
					throw (new ObjectDisposedException("IxrefenSocket"));
				}

				string local;
				lock (sasState.Locker)
				{
					local = sasState.Address;
				}
				return local;
			}
		}

		/// <summary>
		/// StateChanged fires only when the value really changes; setting the same state again
		/// raises nothing.
		/// </summary>
		private void ChangeState(IxrefenSocketAsyncState state, IxrefenSocketState socketstate)
		{
			IxrefenSocketState ssOldState;

			lock (state.Locker)
			{
				ssOldState = state.SocketState;
				state.SocketState = socketstate;
			}

			if (ssOldState != socketstate)
			{
				SignalStateChanged(ssOldState, socketstate);
			}
		}

		/// <summary>
		/// Close does not set the state itself. Closing the socket makes its pending asynchronous
		/// call fail or return zero bytes, and the callbacks then move the state to Closed.
		/// </summary>
		public void Close()
		{
			lock (sasState.Locker)
			{
				if ((sasState.SocketState != IxrefenSocketState.Closed) &&
					(sasState.Socket != null))
				{
					sasState.Socket.Close();
				}
			}
		}

		public void Connect(string address, int port)
		{
			if (IsDisposed)
			{
				throw (new ObjectDisposedException("IxrefenSocket"));
			}

			// Ignored unless the state is Closed. GetHostEntryCallback runs next, then
			// ConnectCallback.
			if (State == IxrefenSocketState.Closed)
			{
				sasState.Reset();
				sasState.Address = address;
				sasState.Port = port;
				ChangeState(sasState, IxrefenSocketState.DNSResolving);
				Dns.BeginGetHostEntry(address, new AsyncCallback(GetHostEntryCallback), sasState);
			}
		}

		private void ConnectCallback(IAsyncResult arResult)
		{
			IxrefenSocketAsyncState sasAsyncState = (IxrefenSocketAsyncState)arResult.AsyncState;
			try
			{
				sasAsyncState.Socket.EndConnect(arResult);
				ChangeState(sasAsyncState, IxrefenSocketState.Connected);
				sasAsyncState.Socket.BeginReceive(sasAsyncState.IncomingBuffer, 0, sasAsyncState.IncomingBuffer.Length,
					SocketFlags.None, new AsyncCallback(ReceiveCallback), sasAsyncState);
				// Success is reported with a null exception; a failed connect only moves the state
				// to Closed, with no event.
				SignalSessionConnected(null);
			}
			catch (Exception)
			{
				ChangeState(sasAsyncState, IxrefenSocketState.Closed);
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Dispose(true) marks the object disposed and disposes the shared state; Dispose(false)
		/// from the finalizer does nothing.
		/// </summary>
		protected void Dispose(bool disposing)
		{
			if (!bDisposed)
			{
				if (disposing)
				{
					// get rid of managed resources
					bDisposed = true;
					sasState.Dispose();
				}
			}
		}

		private void GetHostEntryCallback(IAsyncResult arResult)
		{
			IxrefenSocketAsyncState sasAsyncState = (IxrefenSocketAsyncState)arResult.AsyncState;

			try
			{
				IPHostEntry aHostEntry = Dns.EndGetHostEntry(arResult);
				IPEndPoint aIpEndPoint = null;

				// The first IPv4 address in the DNS result is used. If there is none, aIpEndPoint
				// stays null, BeginConnect throws, and the catch below reports a failed
				// connection.
				foreach (IPAddress aAddress in aHostEntry.AddressList)
				{
					if (aAddress.AddressFamily == AddressFamily.InterNetwork)
					{
						lock (sasAsyncState.Locker)
						{
							sasAsyncState.Address = aAddress.ToString();
							aIpEndPoint = new IPEndPoint(aAddress, sasAsyncState.Port);
							break;
						}
					}
				}
				ChangeState(sasAsyncState, IxrefenSocketState.Connecting);
				lock (sasAsyncState.Locker)
				{
					sasAsyncState.Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
					sasAsyncState.Socket.BeginConnect(aIpEndPoint, new AsyncCallback(ConnectCallback), sasAsyncState);
				}
			}
			catch (Exception exception)
			{
				SignalSessionConnected(exception);
			}
		}

		public bool IsConnected
		{
			get { return State == IxrefenSocketState.Connected; }
		}

		public bool IsDisposed
		{
			get { return bDisposed; }
		}

		public void Listen(int port)
		{
			Listen("0.0.0.0", port);
		}

		public void Listen(string address, int port)
		{
			if (IsDisposed)
			{
				throw (new ObjectDisposedException("IxrefenSocket"));
			}

			if (address.Length == 0)
			{
				throw (new ArgumentOutOfRangeException("address"));
			}

			if (port < 0)
			{
				throw (new ArgumentOutOfRangeException("port"));
			}

			if (State == IxrefenSocketState.Closed)
			{
				try
				{
					sasState.Reset();
					ChangeState(sasState, IxrefenSocketState.Binding);
					sasState.Address = address;
					sasState.Port = port;

					// IPAddress.Parse requires a literal IP address here; a host name throws and
					// the state returns to Closed.
					IPEndPoint epServer = new IPEndPoint(IPAddress.Parse(sasState.Address), sasState.Port);
					sasState.Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
					sasState.Socket.Bind(epServer);
					// Up to 10 pending connections may wait in the backlog before they are
					// accepted.
					sasState.Socket.Listen(10);
					ChangeState(sasState, IxrefenSocketState.Listening);
					sasState.Socket.BeginAccept(new AsyncCallback(AcceptCallback), sasState);
				}
				catch (Exception exception)
				{
					SignalError(exception);
					ChangeState(sasState, IxrefenSocketState.Closed);
				}
			}
		}

		/// <summary>
		/// Shifts the bytes after the current position to the front in 1023-byte chunks, then
		/// truncates, which drops what was already consumed. For example, a 20-byte stream at
		/// position 12 ends as 8 bytes at position 0. If the position is already at the end, the
		/// stream becomes empty.
		/// </summary>
		protected void MoveStreamDataToBegin(Stream stream)
		{
			long lNewLength = 0;
			byte[] byBuffer;

			if (stream.Position != stream.Length)
			{
				byBuffer = new byte[1023];
				while (stream.Position != stream.Length)
				{
					int iReaded = stream.Read(byBuffer, 0, byBuffer.Length);
					long lReadPosition = stream.Position;
					stream.Position = lNewLength;
					stream.Write(byBuffer, 0, iReaded);
					lNewLength = stream.Position;
					stream.Position = lReadPosition;
				}
			}
			stream.SetLength(lNewLength);
			stream.Seek(0, SeekOrigin.Begin);
		}

		public int Port
		{
			get
			{
				if (IsDisposed)
				{
					throw (new ObjectDisposedException("IxrefenSocket"));
				}

				int local;
				lock (sasState.Locker)
				{
					local = sasState.Port;
				}
				return local;
			}
		}

		/// <summary>
		/// Reads a 64-bit little-endian value, the inverse of WriteLong; a stream that ends before
		/// 8 bytes yields 0. For example, bytes 05 01 00 00 00 00 00 00 give 261.
		/// </summary>
		protected long ReadLong(Stream stream)
		{
			long result = 0;
			for (int i = 0; i < 8; i++)
			{
				int ib = stream.ReadByte();
				if (ib < 0)
				{
					result = 0;
					break;
				}
				result |= ((long)(byte)ib) << (8 * i);
			}
			return result;
		}

		/// <summary>
		/// Returns one complete frame payload or null. The incoming stream holds 8-byte length
		/// headers, each followed by that many bytes. A frame is cut only when its whole payload is
		/// buffered, and the consumed bytes are then removed. For example, a header of 5 followed
		/// by 3 bytes gives null; after 2 more bytes arrive, the call returns the 5 bytes and the
		/// stream is empty.
		/// </summary>
		public virtual byte[] Receive()
		{
			if (IsDisposed)
			{
				throw (new ObjectDisposedException("IxrefenSocket"));
			}
			byte[] byBuffer = null;
			long lBufferLength;
			lock (sasState.Locker)
			{
				if ((sasState.IncomingStream != null) && (sasState.IncomingStream.Length > 8))
				{
					sasState.IncomingStream.Seek(0, SeekOrigin.Begin);
					lBufferLength = ReadLong(sasState.IncomingStream);
					// A negative length frames nothing, so no later data can be read: the session is closed.
					if (lBufferLength < 0)
					{
						Close();
					}
					else if (lBufferLength <= sasState.IncomingStream.Length - sasState.IncomingStream.Position)
					{
						byBuffer = new byte[lBufferLength];
						sasState.IncomingStream.Read(byBuffer, 0, byBuffer.Length);
						MoveStreamDataToBegin(sasState.IncomingStream);
					}
				}
			}
			return byBuffer;
		}

		/// <summary>
		/// Appends each received chunk to the incoming stream, raises OnDataReceived so handlers
		/// can pull frames with Receive, and queues the next receive. A read of zero bytes, which
		/// means the peer closed, or an exception ends the chain through SignalSessionClosed.
		/// </summary>
		private void ReceiveCallback(IAsyncResult arResult)
		{
			IxrefenSocketAsyncState sasAsyncState = (IxrefenSocketAsyncState)arResult.AsyncState;
			Exception exception = null;
			int iReceivedBytes = 0;

			try
			{
				iReceivedBytes = sasAsyncState.Socket.EndReceive(arResult);
				if (iReceivedBytes > 0)
				{
					lock (sasAsyncState.Locker)
					{
						sasAsyncState.IncomingStream.Seek(0, SeekOrigin.End);
						sasAsyncState.IncomingStream.Write(sasAsyncState.IncomingBuffer, 0, iReceivedBytes);
					}
					SignalDataReceived(exception);
					sasAsyncState.Socket.BeginReceive(sasAsyncState.IncomingBuffer, 0, sasAsyncState.IncomingBuffer.Length,
						SocketFlags.None, new AsyncCallback(ReceiveCallback), sasAsyncState);
				}
			}
			catch (Exception arException)
			{
				exception = arException;
			}
			if ((exception != null) || (iReceivedBytes == 0))
			{
				SignalSessionClosed(exception);
			}
		}

		/// <summary>
		/// Prefixes count bytes with an 8-byte length and appends them to the outgoing stream. A
		/// socket send starts only when none is pending (OutgoingBytesCount is 0); otherwise
		/// SendCallback picks the data up later. The return value is therefore true only when this
		/// call started a send.
		/// </summary>
		public virtual bool Send(byte[] buffer, int offset, int count)
		{
			bool result = false;
			Console.WriteLine("Sending {0} bytes.", count);
			if (IsDisposed)
			{
				throw (new ObjectDisposedException("IxrefenSocket"));
			}

			if (buffer == null)
			{
				throw (new ArgumentNullException("buffer"));
			}

			// offset must lie inside buffer, so an empty buffer is rejected even with a count of
			// 0.
			if ((offset < 0) || (offset >= buffer.Length))
			{
				throw (new ArgumentOutOfRangeException("offset"));
			}

			if ((count < 0) || (count > (buffer.Length - offset)))
			{
				throw (new ArgumentOutOfRangeException("count"));
			}

			lock (sasState.Locker)
			{
				sasState.OutgoingStream.Seek(0, SeekOrigin.End);
				WriteLong(sasState.OutgoingStream, count);
				sasState.OutgoingStream.Write(buffer, offset, count);

				if (sasState.OutgoingBytesCount == 0)
				{
					sasState.OutgoingStream.Seek(0, SeekOrigin.Begin);
					// At most one OutgoingBuffer of data is copied and sent; the rest waits in the
					// stream.
					sasState.OutgoingBytesCount = sasState.OutgoingStream.Read(sasState.OutgoingBuffer, 0, sasState.OutgoingBuffer.Length);
					try
					{
						sasState.Socket.BeginSend(sasState.OutgoingBuffer, 0, sasState.OutgoingBytesCount,
							SocketFlags.None, new AsyncCallback(SendCallback), sasState);
						result = true;
					}
					catch (Exception exception)
					{
						SignalError(exception);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Removes the bytes confirmed sent from the front of the outgoing stream and sends the
		/// next chunk if any remain. For example, a 30-byte stream with 20 bytes sent keeps 10
		/// bytes and sends them next. When the stream is empty, it clears OutgoingBytesCount so the
		/// next Send starts a new send, and raises OnDataSended.
		/// </summary>
		private void SendCallback(IAsyncResult arResult)
		{
			IxrefenSocketAsyncState sasAsyncState = (IxrefenSocketAsyncState)arResult.AsyncState;
			Exception asException = null;
			bool bSended = false;
			try
			{
				int iBytesSent = sasAsyncState.Socket.EndSend(arResult);
				lock (sasAsyncState.Locker)
				{
					if (iBytesSent > 0)
					{
						sasAsyncState.OutgoingStream.Seek(iBytesSent, SeekOrigin.Begin);
						// MoveStreamDataToBegin leaves the position at 0, so the Read below starts
						// at the first unsent byte.
						MoveStreamDataToBegin(sasState.OutgoingStream);
					}

					if (sasAsyncState.OutgoingStream.Length > 0)
					{
						sasAsyncState.OutgoingBytesCount = sasAsyncState.OutgoingStream.Read(sasAsyncState.OutgoingBuffer, 0, sasAsyncState.OutgoingBuffer.Length);
						sasAsyncState.Socket.BeginSend(sasAsyncState.OutgoingBuffer, 0, sasAsyncState.OutgoingBytesCount,
							SocketFlags.None, new AsyncCallback(SendCallback), sasAsyncState);
					}
					else
					{
						sasAsyncState.OutgoingBytesCount = 0;
						bSended = true;
					}
				}
			}
			catch (Exception exception)
			{
				asException = exception;
			}
			if ((asException != null) || bSended)
			{
				SignalDataSended(asException);
			}
		}

		/// <summary>
		/// Called from a socket thread, it re-posts itself to the owner's thread with BeginInvoke
		/// and returns at once; on that thread it raises OnDataReceived.
		/// </summary>
		protected void SignalDataReceived(Exception exception)
		{
			if (coOwner.InvokeRequired)
			{
				coOwner.BeginInvoke(new ReInvoke(SignalDataReceived), exception);
			}
			else
			{
				if (OnDataReceived != null)
				{
					IxrefenSocketErrorEventArgs seeaEventArgs = new IxrefenSocketErrorEventArgs(exception);
					OnDataReceived(this, seeaEventArgs);
				}
				else if (exception != null)
				{
					SignalError(exception);
				}
			}
		}

		protected void SignalDataSended(Exception exception)
		{
			if (coOwner.InvokeRequired)
			{
				coOwner.BeginInvoke(new ReInvoke(SignalDataSended), exception);
			}
			else
			{
				if (OnDataSended != null)
				{
					IxrefenSocketErrorEventArgs seeaEventArgs = new IxrefenSocketErrorEventArgs(exception);
					OnDataSended(this, seeaEventArgs);
				}
				else
				{
					SignalError(exception);
				}
			}
		}

		/// <summary>
		/// A null exception is ignored. Unlike most of the signals, this one uses the blocking
		/// Invoke. With no OnError handler, the exception is rethrown on the owner's thread.
		/// </summary>
		protected void SignalError(Exception exception)
		{
			if (exception != null)
			{
				if (coOwner.InvokeRequired)
				{
					coOwner.Invoke(new ReInvoke(SignalError), exception);
				}
				else
				{
					if (OnError != null)
					{
						IxrefenSocketErrorEventArgs seeaEventArgs = new IxrefenSocketErrorEventArgs(exception);
						OnError(this, seeaEventArgs);
					}
					else
					{
						throw (exception);
					}
				}
			}
		}

		/// <summary>
		/// Without a handler, the incoming socket is refused and any accept error is reported. An
		/// accept error also moves the state to Closed. The args are disposed after the handler
		/// returns.
		/// </summary>
		protected void SignalSessionAvailable(IxrefenSocketAcceptEventArgs e)
		{
			if (coOwner.InvokeRequired)
			{
				coOwner.Invoke(new ReInvokeSessionAvailable(SignalSessionAvailable), e);
			}
			else
			{
				if (OnSessionAvailable != null)
				{
					OnSessionAvailable(this, e);
				}
				else
				{
					e.Refuse();
					SignalError(e.Exception);
				}
				if (e.IsError)
				{
					ChangeState(sasState, IxrefenSocketState.Closed);
				}
				e.Dispose();
			}
		}

		/// <summary>
		/// Raises OnSessionClosed, or SignalError when no handler is attached, and then always sets
		/// Closed; the wait loop in Accept depends on this.
		/// </summary>
		protected void SignalSessionClosed(Exception exception)
		{
			if (coOwner.InvokeRequired)
			{
				coOwner.Invoke(new ReInvoke(SignalSessionClosed), exception);
			}
			else
			{
				if (OnSessionClosed != null)
				{
					IxrefenSocketErrorEventArgs seeaEventArgs = new IxrefenSocketErrorEventArgs(exception);
					OnSessionClosed(this, seeaEventArgs);
				}
				else
				{
					SignalError(exception);
				}
				ChangeState(sasState, IxrefenSocketState.Closed);
			}
		}

		/// <summary>
		/// The state moves to Closed only on failure; on success it stays Connected, as
		/// ConnectCallback set it.
		/// </summary>
		protected void SignalSessionConnected(Exception exception)
		{
			if (coOwner.InvokeRequired)
			{
				coOwner.Invoke(new ReInvoke(SignalSessionConnected), exception);
			}
			else
			{
				if (OnSessionConnected != null)
				{
					IxrefenSocketErrorEventArgs seeaEventArgs = new IxrefenSocketErrorEventArgs(exception);
					OnSessionConnected(this, seeaEventArgs);
				}
				else
				{
					SignalError(exception);
				}
				if (exception != null)
				{
					ChangeState(sasState, IxrefenSocketState.Closed);
				}
			}
		}

		/// <summary>
		/// Because this uses BeginInvoke, a handler can run after the state has already changed
		/// again.
		/// </summary>
		protected void SignalStateChanged(IxrefenSocketState oldstate, IxrefenSocketState newstate)
		{
			if (coOwner.InvokeRequired)
			{
				coOwner.BeginInvoke(new ReInvokeStateChanged(SignalStateChanged), oldstate, newstate);
			}
			else
			{
				if (OnStateChanged != null)
				{
					IxrefenSocketStateChangedEventArgs seeaEventArgs = new IxrefenSocketStateChangedEventArgs(oldstate, newstate);
					OnStateChanged(this, seeaEventArgs);
				}
			}
		}

		public IxrefenSocketState State
		{
			get
			{
				IxrefenSocketState local;
				lock (sasState.Locker)
				{
					local = sasState.SocketState;
				}
				return local;
			}
		}

		/// <summary>
		/// Writes value as 8 bytes, least significant first; for example, 261 becomes 05 01 00 00
		/// 00 00 00 00.
		/// </summary>
		protected void WriteLong(Stream stream, long value)
		{
			for (int i = 0; i < 8; i++)
			{
				stream.WriteByte((byte)(value >> (8 * i)));
			}
		}
		#endregion

	}
}
