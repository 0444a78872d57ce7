//
// IxrefenSocketErrorEventArgs.cs
//


using System;
using System.Net.Sockets;


namespace Common.Network.Sockets
{
	/// <summary>
	/// Error informations for the OnError event.
	/// </summary>
	public class IxrefenSocketErrorEventArgs : System.EventArgs
	{
		/// <summary>
		/// The exception that triggered OnError event.
		/// Maybe null, if there no exception was collected.
		/// </summary>
		private Exception eException;


		/// <summary>
		/// The unified number code.
		/// Maybe 0, if no error or an exception occured.
		/// </summary>
		private int iErrorCode;


		/// <summary>
		/// Equal value to Exception.Message.
		/// </summary>
		private string sErrorMessage;


		/// <summary>
		/// Creates an object that contains informations about the current error state.
		/// </summary>
		/// <param name="exception">Exception object to check for.</param>
		public IxrefenSocketErrorEventArgs( Exception exception )
		{
			// Maps the exception to a code and a message; a null exception gives code 0 and an
			// empty message.
			eException = exception;

			if ( exception == null )
			{
				iErrorCode = 0;
				sErrorMessage = "";
				return;
			}

			if ( exception is System.Net.Sockets.SocketException )
			{
				System.Net.Sockets.SocketException ex = (System.Net.Sockets.SocketException) exception;
				// Socket failures carry the operating system socket error code.
				iErrorCode = ex.ErrorCode;
				sErrorMessage = ex.Message;
				return;
			}

			if ( exception is ObjectDisposedException )
			{
				ObjectDisposedException ex = (ObjectDisposedException) exception;
				// -1 marks an operation on a disposed object, such as a socket closed by Close or
				// Dispose while a call was pending.
				iErrorCode = -1;
				sErrorMessage = ex.Message;
				return;
			}

			// Other exceptions get code 0 but keep their message, so IsError is still true.
			iErrorCode = 0;
			sErrorMessage = exception.Message;
		}


		/// <summary>
		/// Gives you the most recent occured exception object. Maybe null.
		/// </summary>
		/// <value></value>
		public Exception Exception
		{
			get
			{
				return eException;
			}
		}


		/// <summary>
		/// Getiing true, if there is an error.
		/// Checks if one of the following conditions is true:
		/// 1) Code != 0
		/// 2) Message != ""
		/// 3) Exception != null
		/// </summary>
		public bool IsError
		{
			get
			{
				// True if any one of the three is set; only args built from a null exception
				// report false.
				if ( this.Code != 0 )
				{
					return true;
				}
				else if ( this.Message.Length > 0 )
				{
					return true;
				}
				else if ( this.Exception != null )
				{
					return true;
				}
				return false;
			}
		}


		/// <summary>
		/// Gives you the already converted internal stream errors in a more user readable way,
		/// else the low level operating system error code is returned.
		/// </summary>
		/// <value></value>
		public int Code
		{
			get
			{
				return iErrorCode;
			}
		}


		/// <summary>
		/// Returns the low level operating system error message that you might want to show the the user.
		/// </summary>
		/// <value></value>
		public string Message
		{
			get
			{
				return sErrorMessage;
			}
		}
	}
}
