//
// IxrefenSocketAcceptEventArgs.cs
//

using System;
using System.Net.Sockets;

namespace Common.Network.Sockets
{
	/// <summary>
	/// For the stream based client/server handling we need to accept these Sockets.
	/// </summary>
	public class IxrefenSocketAcceptEventArgs
		: IxrefenSocketErrorEventArgs, IDisposable
	{

		/// <summary>
		/// Contains the signal "isDisposed".
		/// </summary>
		private bool bDisposed;


		/// <summary>
		/// Contains the signal "isAccepted".
		/// </summary>
		private bool bHandled;


		/// <summary>
		/// Contains the accepted sockt.
		/// </summary>
		private Socket soSocket;


		/// <summary>
		/// Creates an object that is used for stream sockets.
		/// </summary>
		/// <param name="socket"></param>
		/// <param name="exception"></param>
		public IxrefenSocketAcceptEventArgs( Socket socket, Exception exception ) : base( exception )
		{
			this.bDisposed = false;
			// A null socket leaves nothing to close, so it counts as handled from the start.
			this.bHandled = socket == null;
			this.soSocket = socket;
		}


		/// <summary>
		/// Default destructor for the IxrefenSocketAcceptEventArgs class.
		/// </summary>
		~IxrefenSocketAcceptEventArgs()
		{
			// The finalizer passes false, so the socket is never closed from the finalizer thread.
			this.Dispose( false );
		}


		/// <summary>
		/// Manages destroying resources of this class.
		/// </summary>
		public void Dispose()
		{
			Dispose( true );
		}

		/// <summary>
		/// Overrideable method to destroy outside allocated resources.
		/// </summary>
		protected void Dispose( bool disposing )
		{
			if ( !this.bDisposed )
			{
				if ( disposing )
				{
					// Free other state (managed objects).

					this.bDisposed = true;

					// The socket is closed only if no handler read Socket or called Refuse.
					if ( !this.bHandled && this.soSocket != null )
					{
						this.soSocket.Close();
					}
					this.soSocket = null;
				}
			}
		}

		/// <summary>
		/// Return if this object was disposed.
		/// </summary>
		public bool IsDisposed
		{
			get
			{
				return this.bDisposed;
			}
		}

		/// <summary>
		/// Scalar value that signals us having an active socket connection.
		/// </summary>
		public bool IsSocket
		{
			get
			{
				return this.soSocket != null;
			}
		}

		/// <summary>
		/// Method to reject an incoming connection.
		/// </summary>
		public void Refuse()
		{
			// Has no effect after Dispose or when there is no socket.
			if ( !this.IsDisposed )
			{
				if ( this.IsSocket )
				{
					this.bHandled = true;
					this.soSocket.Close();
					this.soSocket = null;
				}
			}
		}

		/// <summary>
		/// Getter method that is used to hand over the object on upper layer classes.
		/// </summary>
		public Socket Socket
		{
			get
			{
				// Any read, even just to inspect the value, hands ownership to the caller, and
				// Dispose will then leave the socket open.
				this.bHandled = true;
				return this.soSocket;
			}
		}
	}
}
