//
// IxrefenSocketAsyncState.cs
//

using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace Common.Network.Sockets
{
	/// <summary>
	/// Stateobject used internally only.
	/// </summary>
	class IxrefenSocketAsyncState
		: IDisposable
	{
		/// <summary>
		/// Size of data buffers used for incoming and outgoing data.
		/// </summary>
		int bufferSize;

		/// <summary>
		/// Incoming asynchronous bytes(received)).
		/// </summary>
		byte[] bytesIncomingBuffer;

		/// <summary>
		/// Outgoing asynchronous bytes(sended).
		/// </summary>
		byte[] bytesOutgoingBuffer;

		/// <summary>
		/// Indicates if we are already disposing.
		/// </summary>
		bool disposing;

		/// <summary>
		/// Count of bytes in Buffer after asynchronous read.
		/// </summary>
		int incomingByteCount;

		/// <summary>
		/// Incoming data stream(received)).
		/// </summary>
		MemoryStream incomingStream;

		/// <summary>
		/// Count of bytes in Buffer to execute asynchronous write.
		/// </summary>
		int outgoingByteCount;

		/// <summary>
		/// Outgoing data stream(sended).
		/// </summary>
		MemoryStream outgoingStream;

		/// <summary>
		/// Socket to associate to this buffer.
		/// </summary>
		Socket socket;

		/// <summary>
		/// Indicated a current state of the association of socket and this buffer.
		/// Valuable for initialization, declaration and finalisation of the Socket.
		/// </summary>
		IxrefenSocketState socketState = IxrefenSocketState.Closed;

		/// <summary>
		/// Constructs a initialized buffer class.
		/// </summary>
		/// <param name="buffersize">Size of buffer and stream objects.</param>
		public IxrefenSocketAsyncState( int buffersize )
		{
			this.bufferSize = buffersize;
			this.bytesIncomingBuffer = new byte[this.bufferSize];
			this.bytesOutgoingBuffer = new byte[this.bufferSize];
			// This is only an initial capacity; the streams grow as data is queued.
			this.incomingStream = new MemoryStream( this.bufferSize );
			this.outgoingStream = new MemoryStream( this.bufferSize );
			this.incomingByteCount = 0;
			this.outgoingByteCount = 0;
		}


		/// <summary>
		/// Invoked on disposing of the owning socket to indicate obsoliteness of this class and all internal defined parameters.
		/// </summary>
		public void Dispose()
		{
			// Reset runs before the incoming stream is dropped, because Reset truncates both
			// streams.
			if ( !this.disposing )
			{
				// protect re-entrant calls
				this.disposing = true;

				if ( this.socket != null )
				{
					this.socket.Close();
				}
				this.SocketState = IxrefenSocketState.Closed;

				Reset();

				this.socket = null;
				this.incomingStream = null;
			}
		}

		/// <summary>
		/// Gets Value that indicates if receiving stream contains data.
		/// </summary>
		public bool HasPending
		{
			get
			{
				// True for any buffered bytes, including an incomplete message.
				return ( incomingStream.Length > 0 );
			}
		}


		/// <summary>
		/// Socket and SocketState are not synchronized themselves; callers hold Lock around them.
		/// </summary>
		public Socket Socket
		{
			get { return socket; }
			set { socket = value; }
		}


		public IxrefenSocketState SocketState
		{
			get { return socketState; }
			set { socketState = value; }
		}
		/// <summary>
		/// The object Lock() locks, for lock statements.
		/// </summary>
		public object Locker
		{
			get { return this; }
		}

		public string Address { get; set; }

		public int Port { get; set; }

		/// <summary>
		/// Method to lock this state instance for other threads.
		/// </summary>
		public void Lock()
		{
			// Monitor is reentrant, so code already holding the lock, such as Receive calling
			// Close, can lock again. Each Lock must be paired with Unlock on the same thread, in a
			// finally block.
			Monitor.Enter( this );
		}


		/// <summary>
		/// Method to unlock this state instance for other threads.
		/// </summary>
		public void Unlock()
		{
			Monitor.Exit( this );
		}


		/// <summary>
		/// Deletes content of system allocated field.
		/// </summary>
		public void Reset()
		{
			// The fields are cleared in finally so the state is reset even if Close throws.
			// SocketState is set directly, so no StateChanged event is raised.
			try
			{
				if ( this.socket != null )
				{
					this.socket.Close();
				}
			}
			finally
			{
				this.socket = null;
				this.incomingStream.SetLength( 0 );
				this.outgoingStream.SetLength( 0 );
				this.outgoingByteCount = 0;
				this.SocketState = IxrefenSocketState.Closed;
			}

		}


		/// <summary>
		/// Getter for incoming buffer(received).
		/// </summary>
		public byte[] IncomingBuffer
		{
			get
			{
				return bytesIncomingBuffer;
			}
		}


		/// <summary>
		/// Getter for current asynchronous buffer length.
		/// </summary>
		public int IncomingBytesCount
		{
			get
			{
				return incomingByteCount;
			}
			set
			{
				incomingByteCount = value;
			}
		}


		/// <summary>
		/// Getter for current asynchronous buffer stream.
		/// </summary>
		public Stream IncomingStream
		{
			get
			{
				return incomingStream;
			}
		}


		/// <summary>
		/// Getter for outgoing buffer(sended).
		/// </summary>
		public byte[] OutgoingBuffer
		{
			get
			{
				return bytesOutgoingBuffer;
			}
		}


		/// <summary>
		/// Getter for current asynchronous buffer length.
		/// </summary>
		public int OutgoingBytesCount
		{
			get
			{
				return outgoingByteCount;
			}
			// Nonzero while a send is in flight; Send starts a new BeginSend only when this is
			// zero.
			set
			{
				outgoingByteCount = value;
			}
		}


		/// <summary>
		/// Getter for current asynchronous buffer stream.
		/// </summary>
		public Stream OutgoingStream
		{
			get
			{
				return outgoingStream;
			}
		}
	}
}
