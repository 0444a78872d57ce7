//
// IxrefenSocket.cs - localizing network events to winform/window events.
//

using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Windows.Forms;

using Common.Network.Packets;

#region Documentation
/// <summary>
/// Namespace contains a raw socket implementation.
/// </summary>
/// <remarks>
/// <para>
///	Offers you an simple interface to network connectivity.
/// </para>
/// <example>using Common.Network.Sockets;</example>
/// </remarks>
#endregion
namespace Common.Network.Sockets
{
	/// <summary>
	/// Socket class that offers you a simple "send/receive" interface to a asynchronous connection. 
	/// </summary>
	public class IxrefenSocket
		: IDisposable
	{

		#region Event delegators.

		/// <summary>
		/// Signals incoming data to notify that it's available.
		/// </summary>
		/// <param name="sender">Sending IxrefenSocket object.</param>
		/// <param name="e">Containing error informations like failure notification.</param>
		public delegate void DataReceived( object sender, IxrefenSocketErrorEventArgs e );


		/// <summary>
		/// Signals outgoing data to notify that they were sended(but maybe cached by .NET).
		/// </summary>
		/// <param name="sender">Sending IxrefenSocket object.</param>
		/// <param name="e">Containing error informations like failure notification.</param>
		public delegate void DataSended( object sender, IxrefenSocketErrorEventArgs e );


		/// <summary>
		/// Gives you an error sample like error while sending.
		/// </summary>
		/// <param name="sender">Sending IxrefenSocket object.</param>
		/// <param name="e">Containing error informations like failure notification.</param>
		public delegate void Error( object sender, IxrefenSocketErrorEventArgs e );


		/// <summary>
		/// Signals you an client connection trial(used with server mode only).
		/// </summary>
		/// <param name="sender">Sending IxrefenSocket object.</param>
		/// <param name="e">Containing error informations like failure notification.</param>
		public delegate void SessionAvailable( object sender, IxrefenSocketAcceptEventArgs e );


		/// <summary>
		/// Signals a connection loss or connection closed.
		/// </summary>
		/// <param name="sender">Sending IxrefenSocket object.</param>
		/// <param name="e">Containing error informations like failure notification.</param>
		public delegate void SessionClosed( object sender, IxrefenSocketErrorEventArgs e );


		/// <summary>
		/// Signals the remote connect trial outcome.
		/// </summary>
		/// <param name="sender">Sending IxrefenSocket object.</param>
		/// <param name="e">Containing error informations like failure notification.</param>
		public delegate void SessionConnected( object sender, IxrefenSocketErrorEventArgs e );


		/// <summary>
		/// Signals every change of the connection progress.
		/// </summary>
		/// <param name="sender">Sending IxrefenSocket object.</param>
		/// <param name="e">Containing error informations like failure notification.</param>
		public delegate void StateChanged( object sender, IxrefenSocketStateChangedEventArgs e );

		#endregion

		public event DataReceived OnDataReceived;

		public event DataSended OnDataSended;

		public event Error OnError;

		public event SessionAvailable OnSessionAvailable;

		public event SessionClosed OnSessionClosed;

		public event SessionConnected OnSessionConnected;

		public event StateChanged OnStateChanged;


		/// <summary>
		/// Contains the signal "disposing".
		/// </summary>
		private bool bDisposing;


		/// <summary>
		/// Asynchronous state singleton. Using the asynchronous state allow us to manage all needed informations in each case.
		/// </summary>
		private IxrefenSocketAsyncState sasState;


		/// <summary>
		/// Contains the internet address.
		/// </summary>
		private string sAddress;


		/// <summary>
		/// Contains the internet "port".
		/// </summary>
		private int iPort;

		/// <summary>
		/// Standard constructor for the IxrefenSocket class.
		/// </summary>
		public IxrefenSocket()
		{
			// The default of 4095 bytes sets the size of both fixed transfer buffers and the
			// initial capacity of both streams in the state object.
			sasState = new IxrefenSocketAsyncState( 4095 );
		}


		/// <summary>
		/// Constructor for the IxrefenSocket class.
		/// </summary>
		/// <param name="buffersize">Buffersize for internally used states.</param>
		public IxrefenSocket( int buffersize )
		{
			// Zero is accepted here and gives empty buffers; only negative sizes are rejected.
			if ( buffersize < 0 )
				throw new ArgumentOutOfRangeException( "buffersize" );

			sasState = new IxrefenSocketAsyncState( buffersize );
		}


		/// <summary>
		/// Standard destructor. 
		/// </summary>
		/// <remarks>Use the Dispose(bool) method to overload your own cleanup code.</remarks>
		~IxrefenSocket()
		{
			// The finalizer passes false, so Dispose(bool) neither closes the socket nor disposes
			// the state object; only an explicit Dispose releases them.
			this.Dispose( false );
		}

		/// <summary>
		/// Method to accept new connections.
		/// </summary>
		/// <param name="socket">A connected socket like from IAsyncResult.AsyncState</param>
		public void Accept( Socket socket )
		{
			// Takes over an already connected socket, for example one taken from
			// IxrefenSocketAcceptEventArgs.Socket, so this instance runs the receive loop for it.
			if ( this.Disposing )
			{
				throw new ObjectDisposedException( "IxrefenSocket" );
			}

			// Any current connection is closed first. The loop pumps messages until the state
			// reaches Closed, because the close path waits for SessionClosed handlers that may be
			// marshalled to this same UI thread.
			this.Close();
			while ( this.State != IxrefenSocketState.Closed )
				Application.DoEvents();

			try
			{
				sasState.Lock();
				try
				{
					sasState.Reset();
					sasState.Socket = socket;

					// Records the remote peer's address and port so that Address and Port describe
					// the accepted connection.
					sAddress = System.Net.IPAddress.Parse( ( (System.Net.IPEndPoint) sasState.Socket.RemoteEndPoint ).Address.ToString() ).ToString();
					iPort = ( (System.Net.IPEndPoint) sasState.Socket.RemoteEndPoint ).Port;

					// Receiving starts while the state is locked, so a callback that completes
					// quickly blocks on the lock until the socket and endpoint fields are fully
					// set.
					sasState.Socket.BeginReceive( sasState.IncomingBuffer,
												  0,
												  sasState.IncomingBuffer.Length,
												  SocketFlags.None,
												  new AsyncCallback( ReceiveCallback ),
												  sasState );
				}
				finally
				{
					sasState.Unlock();
				}

				// Connected is set only after the receive loop is armed; if any step above throws,
				// this is skipped and the exception goes to SignalError instead.
				ChangeState( sasState, IxrefenSocketState.Connected );
			}
			catch ( Exception ex )
			{
				this.SignalError( ex );
			}
		}

		/// <summary>
		/// Asynchronous callback after receiving an accept trial.
		/// </summary>
		/// <param name="arResult">IAsyncResult interface to request/query it's current state.</param>
		private void AcceptCallback( IAsyncResult arResult )
		{
			// Runs on a pool thread for each incoming client. A failed EndAccept, including the
			// one caused by closing the listener, is reported through SessionAvailable and stops
			// the accept loop.
			IxrefenSocketAsyncState asState = arResult.AsyncState as IxrefenSocketAsyncState;
			Exception exError = null;
			Socket soAcceptSocket = null;

			try
			{
				soAcceptSocket = asState.Socket.EndAccept( arResult );
			}
			catch ( Exception ex )
			{
				exError = ex;
			}

			// When EndAccept failed the socket is null, and the event args then count as already
			// handled, so disposing them closes nothing.
			IxrefenSocketAcceptEventArgs e = new IxrefenSocketAcceptEventArgs( soAcceptSocket, exError );
			this.SignalSessionAvailable( e );

			if ( exError == null )
			{
				try
				{
					// Re-arming after every successful accept keeps the listener accepting further
					// clients.
					asState.Socket.BeginAccept( new AsyncCallback( AcceptCallback ), asState );
				}
				catch ( Exception ex )
				{
					this.SignalError( ex );
					ChangeState( asState, IxrefenSocketState.Closed );
				}
			}
		}

		/// <summary>
		/// Address used for Connect() and Listen(). Trying to change this while connected throws an exception.
		/// To reuse an closed, disposed or uninitialized object a assignment is needed.
		/// </summary>
		/// <value>Dotted IP or hostname(with DNS).</value>
		public string Address
		{
			get
			{
				if ( this.Disposing )
				{
					throw new ObjectDisposedException( "IxrefenSocket" );
				}

				return sAddress;
			}
			set
			{
				if ( this.Disposing )
				{
					throw new ObjectDisposedException( "IxrefenSocket" );
				}

				// While not Closed the assignment is silently ignored and no exception is thrown.
				if ( State == IxrefenSocketState.Closed )
				{
					sAddress = value;
				}
			}
		}

		/// <summary>
		/// Method to change the state of the socket connection.
		/// State changes signalling every state change if the states differ from each other.
		/// </summary>
		/// <param name="state">State(internal object) on which the operation take place.</param>
		/// <param name="socketstate">New value for the state.</param>
		private void ChangeState( IxrefenSocketAsyncState state, IxrefenSocketState socketstate )
		{
			IxrefenSocketState oldstate;

			// The old and new values are swapped under the lock, but the event is raised after the
			// lock is released so handlers never run while it is held.
			state.Lock();

			try
			{
				oldstate = state.SocketState;
				state.SocketState = socketstate;
			}
			finally
			{
				state.Unlock();
			}

			// Only real transitions are signalled, so setting Closed repeatedly raises
			// StateChanged once.
			if ( oldstate != socketstate )
			{
				this.SignalStateChanged( oldstate, socketstate );
			}
		}

		/// <summary>
		/// Method to close a current remote connection.
		/// </summary>
		public void Close()
		{
			if ( this.Disposing )
			{
				throw new ObjectDisposedException( "IxrefenSocket" );
			}

			try
			{
				sasState.Lock();
				if ( sasState.SocketState != IxrefenSocketState.Closed && sasState.Socket != null )
				{
					// Only the socket is closed here. The state becomes Closed later, when the
					// pending receive or accept callback fails and its signal method calls
					// ChangeState.
					sasState.Socket.Close();
				}
			}
			finally
			{
				sasState.Unlock();
			}
		}

		/// <summary>
		/// Connect to a remote host using address and port.
		/// </summary>
		/// <param name="address">Dotted IP or hostname(with DNS).</param>
		/// <param name="port">Port/service of remote host.</param>
		public void Connect( string address, int port )
		{
			if ( this.Disposing )
			{
				throw new ObjectDisposedException( "IxrefenSocket" );
			}

			// Only the empty string is rejected here; null is not caught by this check.
			if ( address == string.Empty )
			{
				throw new ArgumentException( "Must be a address such like \"127.0.0.1\" or like \"sample.server.com\" !", "address" );
			}

			if ( port < MinPort || port > MaxPort )
			{
				throw new ArgumentOutOfRangeException( "port", String.Format( "Must be a value between {0} and {1} !", MinPort, MaxPort ) );
			}

			if ( this.State == IxrefenSocketState.Closed )
			{
				// Reset closes any leftover socket and empties both streams before a new attempt
				// starts.
				sasState.Reset();
				this.sAddress = address;
				this.iPort = port;

				// The state then moves DNSResolving, Connecting, Connected; a failure at any stage
				// is reported through SessionConnected, which sets Closed.
				ChangeState( sasState, IxrefenSocketState.DNSResolving );
				System.Net.Dns.BeginGetHostEntry( address, new AsyncCallback( this.GetHostEntryCallback ), sasState );
			}
		}

		/// <summary>
		/// Asynchronous callback after receiving an connection trial response.
		/// </summary>
		/// <param name="arResult">IAsyncResult interface to request/query it's current state.</param>
		private void ConnectCallback( IAsyncResult arResult )
		{
			IxrefenSocketAsyncState asState = (IxrefenSocketAsyncState) arResult.AsyncState;
			Exception exError = null;
			try
			{
				// If EndConnect or BeginReceive throws, the exception goes to SessionConnected,
				// which then sets Closed even if Connected was already set.
				asState.Socket.EndConnect( arResult );
				ChangeState( asState, IxrefenSocketState.Connected );

				asState.Socket.BeginReceive( asState.IncomingBuffer, 0, asState.IncomingBuffer.Length, 0, new AsyncCallback( this.ReceiveCallback ), asState );
			}
			catch ( Exception ex )
			{
				exError = ex;
			}
			finally
			{
				// SessionConnected is raised in every case: with a null exception on success, or
				// with the failure.
				this.SignalSessionConnected( exError );
			}
		}


		/// <summary>
		/// Destructor method.
		/// </summary>
		public void Dispose()
		{
			this.Dispose( true );
		}

		/// <summary>
		/// Overload method to cleanup user defined resources.
		/// </summary>
		/// <param name="disposing">If not set, the method was called by the destructor.</param>
		protected virtual void Dispose( bool disposing )
		{
			if ( !this.bDisposing )
			{
				//
				// free all owned managed resources
				//
				if ( disposing )
				{
					// Set before closing, so the Signal methods stop raising user events during
					// shutdown, while ChangeState in the callbacks still moves the state to
					// Closed.
					this.bDisposing = true;

					//
					// Close any connection
					//
					sasState.Lock();
					try
					{
						// While the host name is still resolving there is no socket yet; the
						// resolve callback then sees Disposing and stops.
						if ( sasState.SocketState != IxrefenSocketState.Closed && sasState.Socket != null )
						{
							sasState.Socket.Close();
						}
					}
					finally
					{
						sasState.Unlock();
					}

					//
					// Wait for any outgoing connections
					//
					while ( this.sasState.SocketState != IxrefenSocketState.Closed )
						Application.DoEvents();

					//
					// Cleanup internally used objects
					//
					this.sasState.Dispose();
				}
			}
		}


		/// <summary>
		/// Asynchronous callback after receiving an host ip response.
		/// </summary>
		/// <param name="arResult">IAsyncResult interface to request/query it's current state.</param>
		private void GetHostEntryCallback( IAsyncResult arResult )
		{
			IxrefenSocketAsyncState state = (IxrefenSocketAsyncState) arResult.AsyncState;
			Exception exError = null;

			try
			{
				// EndGetHostEntry might throw an exception as well if the
				// host cannot be resolved. We'll catch it and report it through
				// SignalSessionConnected (connecting won't be able to continue
				// without a valid IP that can be connected to)
				System.Net.IPHostEntry dns = System.Net.Dns.EndGetHostEntry( arResult );
				IPEndPoint endpoint = null;

				// Only the first IPv4 address is used, and Address is overwritten with it. If
				// there is none, endpoint stays null and BeginConnect throws, which is reported
				// below through SessionConnected.
				foreach ( IPAddress address in dns.AddressList )
				{
					if ( address.AddressFamily == AddressFamily.InterNetwork )
					{
						state.Lock();
						try
						{
							this.sAddress = address.ToString();
							endpoint = new IPEndPoint( address, this.iPort );

							break;
						}
						finally
						{
							state.Unlock();
						}
					}
				}
				ChangeState( state, IxrefenSocketState.Connecting );

				state.Lock();
				try
				{
					// A Dispose during the resolve found no socket to close; the failure sets Closed.
					if ( this.Disposing )
						throw new ObjectDisposedException( "IxrefenSocket" );

					state.Socket = new Socket( AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp );
					state.Socket.BeginConnect( endpoint, new AsyncCallback( this.ConnectCallback ), state );
				}
				finally
				{
					state.Unlock();
				}
			}
			catch ( Exception ex )
			{
				exError = ex;
			}

			// Only failures are signalled here; success is signalled from ConnectCallback.
			if ( exError != null )
			{
				this.SignalSessionConnected( exError );
			}
		}

		/// <summary>
		/// Return true, if the local client is currently connected with another remote host/service.
		/// </summary>
		/// <value>true, if a remote connection exists.</value>
		public bool IsConnected
		{
			get
			{
				return State == IxrefenSocketState.Connected;
			}
		}

		/// <summary>
		/// Value that signals the instance is already disposing.
		/// </summary>
		public bool Disposing
		{
			get
			{
				return this.bDisposing;
			}
		}

		/// <summary>
		/// Binds the sasState.Socket to "0.0.0.0:port" and starts listening.
		/// </summary>
		/// <param name="port">Port/service to bind to.</param>
		public void Listen( int port )
		{
			this.Listen( "0.0.0.0", port );
		}


		/// <summary>
		/// Binds the sasState.Socket to "address:port" and starts listening.
		/// </summary>
		/// <param name="address">Dotted IP address to bind to.</param>
		/// <param name="port">Port/service to bind to.</param>
		public void Listen( string address, int port )
		{
			if ( this.Disposing )
			{
				throw new ObjectDisposedException( "IxrefenSocket" );
			}

			if ( address == string.Empty )
			{
				throw new ArgumentException( "Must be a dotted ipaddress of the machine, not empty!", "address" );
			}

			if ( port < MinPort || port > MaxPort )
			{
				throw new ArgumentOutOfRangeException( "port" );
			}

			if ( State == IxrefenSocketState.Closed )
			{
				try
				{
					sasState.Reset();
					ChangeState( sasState, IxrefenSocketState.Binding );
					sAddress = address;
					iPort = port;

					// IPAddress.Parse accepts only a literal IP here; a hostname throws and is
					// reported through OnError with the state back at Closed.
					IPEndPoint bind = new IPEndPoint( IPAddress.Parse( sAddress ), iPort );
					sasState.Socket = new Socket( AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp );

					sasState.Socket.Bind( bind );
					// Up to 10 pending connections may queue before they are accepted.
					sasState.Socket.Listen( 10 );
					ChangeState( sasState, IxrefenSocketState.Listening );
					// Listening is set before the first accept is armed, so a failure in
					// AcceptCallback moves the state from Listening to Closed.
					sasState.Socket.BeginAccept( new AsyncCallback( this.AcceptCallback ), sasState );
				}
				catch ( Exception ex )
				{
					// Closed comes first, because SignalError rethrows when there is no OnError handler.
					ChangeState( sasState, IxrefenSocketState.Closed );
					this.SignalError( ex );

					return;
				}
			}
		}

		/// <summary>
		/// Maximum port. This is a constant.
		/// </summary>
		public static int MaxPort
		{
			get
			{
				return IPEndPoint.MaxPort;
			}
		}


		/// <summary>
		/// Minimum port. This is a constant.
		/// </summary>
		public static int MinPort
		{
			get
			{
				return IPEndPoint.MinPort;
			}
		}

		/// <summary>
		/// Method shifts stream content to zero position and places stream at new end.
		/// </summary>
		/// <param name="stream">Stream I/O object</param>
		protected void MoveStreamDataToBegin( Stream stream )
		{
			// Moves the unread bytes from the current position to the front and truncates the
			// stream. Example: a 10-byte stream at position 4 becomes the old bytes 4 to 9, 6
			// bytes long, at position 0. Writing always trails reading, so unread data is never
			// overwritten.
			long lPosition = 0;

			if ( stream.Position != stream.Length )
			{
				byte[] bBuffer = new byte[1024 - 1];
				while ( stream.Position != stream.Length )
				{
					int count = stream.Read( bBuffer, 0, bBuffer.Length );
					long readPosition = stream.Position;
					stream.Position = lPosition;
					stream.Write( bBuffer, 0, count );
					lPosition = stream.Position;
					stream.Position = readPosition;
				}
			}

			stream.SetLength( lPosition );
			stream.Seek( 0, SeekOrigin.Begin );
		}

		/// <summary>
		/// Port used for Connect() and Listen(). Trying to change this while connected throws an exception.
		/// To reuse an closed, disposed or uninitialized object a assignment is needed.
		/// </summary>
		/// <value>Internet port/service of remote host or local service.</value>
		public int Port
		{
			get
			{
				if ( this.Disposing )
				{
					throw new ObjectDisposedException( "IxrefenSocket" );
				}

				return iPort;
			}

			set
			{
				if ( this.Disposing )
				{
					throw new ObjectDisposedException( "IxrefenSocket" );
				}

				if ( State == IxrefenSocketState.Closed )
				{
					iPort = value;
				}
			}
		}

		/// <summary>
		/// Asynchronous event raising method to boost performance.
		/// </summary>
		/// <param name="item">Item containing one or more eventhandling methods.</param>
		/// <param name="objects">Object array to send to the eventhandling method.</param>
		private void RaiseEvent( Delegate item, object[] objects )
		{
			Exception exError = null;
			try
			{
				// Runs on a pool thread. Handler exceptions, which DynamicInvoke wraps in
				// TargetInvocationException, go to SignalError instead of being lost on that
				// thread.
				item.DynamicInvoke( objects );
			}
			catch ( System.Reflection.TargetInvocationException ex )
			{
				exError = ex;
			}
			catch ( Exception ex )
			{
				exError = ex;
			}

			if ( exError != null )
			{
				this.SignalError( exError );
			}
		}

		/// <summary>
		/// Raises a event by using a thread.
		/// </summary>
		/// <param name="item">Item containing one or more eventhandling methods.</param>
		/// <param name="paramobjects">Object array to send to the eventhandling method.</param>
		/// <param name="waitone">Boolean value that allow us to wait for the execution of the event handler.</param>
		protected void RaiseEvent( Delegate item, object[] paramobjects, bool waitone )
		{
			if ( !this.Disposing )
			{
				if ( item != null )
				{
					IAsyncResult arResult;

					// if item is called by a winform control we might be able to invoke it directly
					if ( item.Target is System.Windows.Forms.Control )
					{
						System.Windows.Forms.Control c = item.Target as System.Windows.Forms.Control;
						arResult = c.BeginInvoke( item, paramobjects );
					}
					else
					{
						AsyncRaiseEvent sre = new AsyncRaiseEvent( this.RaiseEvent );
						arResult = sre.BeginInvoke( item, paramobjects, null, null );
					}

					// With waitone the caller blocks until the handler has finished. On a thread
					// with a message loop, messages are pumped while waiting so that a handler
					// marshalled to that same thread can still run.
					if ( waitone )
					{
						while ( !arResult.IsCompleted )
						{
							if ( Application.MessageLoop )
								Application.DoEvents();
							arResult.AsyncWaitHandle.WaitOne( 1 );
						}
					}

				}
			}
		}

		/// <summary>
		/// Invokes all eventhandler for specified event.
		/// </summary>
		/// <param name="items">Item containing one or more eventhandling methods.</param>
		/// <param name="paramobjects">Object array to send to the eventhandling method.</param>
		/// <param name="waitone">Boolean value that allow us to wait for the execution of the event handler.</param>
		protected void RaiseEvent( Delegate[] items, object[] paramobjects, bool waitone )
		{
			if ( !this.Disposing )
			{
				if ( items != null && items.Length > 0 )
				{
					foreach ( Delegate d in items )
					{
						RaiseEvent( d, paramobjects, waitone );
					}
				}
			}
		}

		/// <summary>
		/// Reads a 4-byte int in machine byte order through BitConverter and returns 0 when fewer
		/// than 4 bytes remain. Example: on a little-endian machine the bytes 05 00 00 00 read as
		/// 5.
		/// </summary>
		protected int ReadInt( Stream stream )
		{
			int returnValue = 0;
			byte[] bBuffer = new byte[4];

			if ( ( stream.Length - stream.Position >= bBuffer.Length ) && ( stream.Read( bBuffer, 0, bBuffer.Length ) == bBuffer.Length ) )
			{
				returnValue = BitConverter.ToInt32( bBuffer, 0 );
			}

			return returnValue;
		}

		/// <summary>
		/// Reads incoming data and returns null if no complete message is available.
		/// </summary>
		/// <returns>Returns the received message bytes.</returns>
		public virtual byte[] Receive()
		{
			if ( this.Disposing )
			{
				throw new ObjectDisposedException( GetType().Name );
			}

			byte[] baReceived = null;

			sasState.Lock();
			try
			{
				// incoming stream must hold more than the length prefix of a message
				if ( sasState.IncomingStream != null && sasState.IncomingStream.Length > 4 )
				{
					sasState.IncomingStream.Seek( 0, SeekOrigin.Begin );

					int iSize = this.ReadInt( sasState.IncomingStream );

					// a negative length prefix can never be followed by a valid message
					if ( iSize < 0 )
					{
						// All buffered data is discarded and the connection is closed.
						sasState.IncomingStream.SetLength( 0 );
						this.Close();
					}
					// check if the complete message was received
					else if ( iSize <= ( sasState.IncomingStream.Length - sasState.IncomingStream.Position ) )
					{
						// Example: prefix 3 followed by 5 bytes returns 3 bytes, and the 2 left
						// over move to the front. Each call returns at most one message, so
						// callers loop until null is returned.
						baReceived = new byte[iSize];

						sasState.IncomingStream.Read( baReceived, 0, baReceived.Length );
						this.MoveStreamDataToBegin( sasState.IncomingStream );
					}
				}
			}
			finally
			{
				sasState.Unlock();
			}
			return baReceived;
		}

		/// <summary>
		/// Asynchronous receive callback
		/// </summary>
		/// <param name="arResult"></param>
		private void ReceiveCallback( IAsyncResult arResult )
		{
			IxrefenSocketAsyncState state = (IxrefenSocketAsyncState) arResult.AsyncState;
			Exception exError = null;
			int iBytesReceived = 0;
			try
			{
				// Bytes present in the buffer when endreceive is called will be read and returned.
				iBytesReceived = state.Socket.EndReceive( arResult );

				// We will receive 0 bytes if a connection close occurs.
				if ( iBytesReceived > 0 )
				{
					state.Lock();
					try
					{
						// Appending happens under the lock because Receive, on another thread,
						// reads and compacts the same stream.
						state.IncomingStream.Seek( 0, SeekOrigin.End );
						state.IncomingStream.Write( state.IncomingBuffer, 0, iBytesReceived );
					}
					finally
					{
						state.Unlock();
					}

					// Raised without waiting; handlers are expected to call Receive to pull the
					// complete messages.
					SignalDataReceived( exError );

					// after that the method continues receiving
					state.Socket.BeginReceive( state.IncomingBuffer, 0, state.IncomingBuffer.Length, SocketFlags.None, new AsyncCallback( this.ReceiveCallback ), state );
				}
			}
			catch ( Exception ex )
			{
				exError = ex;
			}
			// Zero bytes or any exception, including one caused by Close or Dispose, ends the
			// receive loop, and SessionClosed sets Closed.
			if ( exError != null || iBytesReceived == 0 )
			{
				// Connection was gracefully closed
				SignalSessionClosed( exError );
			}
		}

		/// <summary>
		/// Use this method to send data to a connected remoted host.
		/// Doesn't necessarily call the OnDataSended after operation.
		/// </summary>
		/// <param name="buffer">Outgoing byte data.</param>
		/// <param name="offset">Offset to data.</param>
		/// <param name="count">Length of data.</param>
		/// <returns></returns>
		public virtual bool Send( byte[] buffer, int offset, int count )
		{
			if ( this.Disposing )
			{
				throw new ObjectDisposedException( GetType().Name );
			}

			if ( buffer == null )
			{
				throw new ArgumentNullException( "buffer" );
			}

			// The offset must lie inside the buffer, so an empty buffer is always rejected, even
			// when count is 0.
			if ( offset < 0 || offset >= buffer.Length )
			{
				throw new ArgumentOutOfRangeException( "offset" );
			}

			if ( count < 0 || count > ( buffer.Length - offset ) )
			{
				throw new ArgumentOutOfRangeException( "count" );
			}

			bool returnValue = false;
			Exception exError = null;

			sasState.Lock();
			try
			{
				// Don't try to send anything while not connected. We'll call
				// OnDataSended as soon as all pending data was sent through
				// the outgoing socket.
				if ( sasState.SocketState == IxrefenSocketState.Connected )
				{
					// appends our new outgoing data to the stream
					sasState.OutgoingStream.Seek( 0, SeekOrigin.End );

					// Each message is a 4-byte count followed by its payload, the same framing
					// Receive parses.
					WriteInt( sasState.OutgoingStream, count );
					sasState.OutgoingStream.Write( buffer, offset, count );

					// only retry sending outgoing data if there is no incomplete outgoing data
					if ( sasState.OutgoingBytesCount == 0 )
					{
						// set data to send
						sasState.OutgoingStream.Seek( 0, SeekOrigin.Begin );
						// One BeginSend carries at most the outgoing buffer's length; the rest
						// stays in the stream for SendCallback.
						sasState.OutgoingBytesCount = sasState.OutgoingStream.Read( sasState.OutgoingBuffer, 0, sasState.OutgoingBuffer.Length );
						try
						{
							sasState.Socket.BeginSend( sasState.OutgoingBuffer, 0, sasState.OutgoingBytesCount, SocketFlags.None, new AsyncCallback( this.SendCallback ), sasState );
							returnValue = true;
						}
						catch ( Exception ex )
						{
							exError = ex;
						}
					}
				}
			}
			finally
			{
				sasState.Unlock();
			}
			// Signalled outside the lock: SignalError waits for OnError handlers, which may read State.
			this.SignalError( exError );
			return returnValue;
		}

		private void SendCallback( IAsyncResult arResult )
		{
			IxrefenSocketAsyncState state = (IxrefenSocketAsyncState) arResult.AsyncState;
			Exception exError = null;
			bool bFinished = false;
			try
			{
				int iBytesSended = state.Socket.EndSend( arResult );
				state.Lock();
				try
				{
					if ( iBytesSended > 0 )
					{
						// Drops the sent bytes from the front. Example: 10 queued bytes with 4
						// sent leave 6 at the front. sasState and state are the same object,
						// because Send passes sasState.
						state.OutgoingStream.Seek( iBytesSended, SeekOrigin.Begin );
						this.MoveStreamDataToBegin( sasState.OutgoingStream );
					}

					if ( state.OutgoingStream.Length > 0 )
					{
						// Sending continues until the stream is empty. OutgoingBytesCount stays
						// nonzero meanwhile, so Send only appends to the queue.
						state.OutgoingBytesCount = state.OutgoingStream.Read( state.OutgoingBuffer, 0, state.OutgoingBuffer.Length );
						state.Socket.BeginSend( state.OutgoingBuffer, 0, state.OutgoingBytesCount, SocketFlags.None, new AsyncCallback( this.SendCallback ), state );
					}
					else
					{
						state.OutgoingBytesCount = 0;
						bFinished = true;
					}
				}
				finally
				{
					state.Unlock();
				}
			}
			catch ( Exception ex )
			{
				exError = ex;
			}

			// DataSended is raised once the whole queue has drained, or on failure.
			if ( exError != null || bFinished )
			{
				SignalDataSended( exError );
			}
		}

		/// <summary>
		/// If there is no handler, or during dispose, this falls back to SignalError, which ignores
		/// a null exception, so a successful receive without a handler is not reported.
		/// </summary>
		protected void SignalDataReceived( Exception exception )
		{
			if ( !this.Disposing )
			{
				//
				// call DataReceived if event is belonging to something
				// else fire the Error event
				//
				if ( this.OnDataReceived != null )
				{
					this.RaiseEvent( this.OnDataReceived.GetInvocationList(), new object[] { this, new IxrefenSocketErrorEventArgs( exception ) }, false );
					return;
				}
			}
			this.SignalError( exception );
		}

		protected void SignalDataSended( Exception exception )
		{
			if ( !this.Disposing )
			{
				//
				// call DataSended if event is belonging to something
				// else fire the Error event
				//
				if ( this.OnDataSended != null )
				{
					this.RaiseEvent( this.OnDataSended.GetInvocationList(), new object[] { this, new IxrefenSocketErrorEventArgs( exception ) }, false );
					return;
				}
			}
			this.SignalError( exception );
		}

		/// <summary>
		/// Without an OnError handler the exception is rethrown on the calling thread, which in the
		/// socket callbacks is a pool thread.
		/// </summary>
		protected void SignalError( Exception exception )
		{
			if ( !this.Disposing && exception != null )
			{
				//
				// call Error if event is belonging to something
				// else fire an exception
				//
				if ( this.OnError != null )
				{
					this.RaiseEvent( this.OnError.GetInvocationList(), new object[] { this, new IxrefenSocketErrorEventArgs( exception ) }, true );
				}
				else
				{
					throw exception;
				}
			}
		}

		protected void SignalSessionAvailable( IxrefenSocketAcceptEventArgs e )
		{
			if ( !this.Disposing )
			{
				if ( this.OnSessionAvailable != null )
				{
					// Waits for the handlers so they can take e.Socket before e.Dispose below
					// closes any socket nobody claimed.
					this.RaiseEvent( this.OnSessionAvailable.GetInvocationList(), new object[] { this, e }, true );
				}
				else
				{
					// With no handler the client is refused, and any accept failure is reported
					// instead.
					e.Refuse();
					SignalError( e.Exception );
				}

				// close the local socket only if neccessary
				if ( e.IsError )
				{
					ChangeState( sasState, IxrefenSocketState.Closed );
				}
				e.Dispose();
			}
			else
			{
				// During Dispose this transition is what lets the wait loop in Dispose finish.
				ChangeState( sasState, IxrefenSocketState.Closed );
				e.Dispose();
			}
		}

		protected void SignalSessionClosed( Exception exception )
		{
			if ( !this.Disposing )
			{
				if ( this.OnSessionClosed != null )
				{
					this.RaiseEvent( this.OnSessionClosed.GetInvocationList(), new object[] { this, new IxrefenSocketErrorEventArgs( exception ) }, true );
				}
				else
				{
					SignalError( exception );
				}
			}

			// Closed is set even while disposing, which is what ends the wait loop in Dispose.
			ChangeState( sasState, IxrefenSocketState.Closed );
		}

		protected void SignalSessionConnected( Exception exception )
		{
			if ( !this.Disposing )
			{
				if ( this.OnSessionConnected != null )
				{
					this.RaiseEvent( this.OnSessionConnected.GetInvocationList(), new object[] { this, new IxrefenSocketErrorEventArgs( exception ) }, true );
				}
				else
				{
					SignalError( exception );
				}
			}

			// On success the state stays Connected, as set in ConnectCallback.
			if ( exception != null )
			{
				// not connected
				ChangeState( sasState, IxrefenSocketState.Closed );
			}
		}

		protected void SignalStateChanged( IxrefenSocketState oldstate, IxrefenSocketState newstate )
		{
			if ( !this.Disposing )
			{
				if ( this.OnStateChanged != null )
				{
					this.RaiseEvent( this.OnStateChanged.GetInvocationList(), new object[] { this, new IxrefenSocketStateChangedEventArgs( oldstate, newstate ) }, false );
				}
			}
		}

		/// <summary>
		/// Return the current state of connection.
		/// </summary>
		public IxrefenSocketState State
		{
			get
			{
				if ( this.Disposing )
				{
					throw new ObjectDisposedException( "IxrefenSocket" );
				}

				IxrefenSocketState returnValue;
				//
				// Because multi threading, we lock our object exclusively.
				//
				sasState.Lock();
				try
				{
					returnValue = sasState.SocketState;
				}
				finally
				{
					sasState.Unlock();
				}

				return returnValue;
			}
		}

		/// <summary>
		/// Performs the conversion of a int to a byte array.
		/// </summary>
		/// <param name="stream">Stream object for the data output.</param>
		/// <param name="value">Value to write to stream.</param>
		protected void WriteInt( Stream stream, int value )
		{
			// Writes in machine byte order, the counterpart of ReadInt.
			byte[] bBuffer = BitConverter.GetBytes( value );
			stream.Write( bBuffer, 0, bBuffer.Length );
		}

		/// <summary>
		/// Delegate to handle the asynchronous event raising method.
		/// </summary>
		/// <param name="item">Item containing one or more eventhandling methods.</param>
		/// <param name="objects">Object array to send to the eventhandling method.</param>
		private delegate void AsyncRaiseEvent( Delegate item, object[] objects );
	}
}
