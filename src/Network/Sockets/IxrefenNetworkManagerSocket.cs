//
// IxrefenNetworkManagerSocket.cs - customizing IxrefenSocket for our needs.
//

using System;
using System.Collections.Generic;

namespace Common.Network.Sockets
{
	/// <summary>
	/// Customized socket for our purpose
	/// </summary>
	public class IxrefenNetworkManagerSocket
		: IxrefenSocket
	{

		/// <summary>
		/// Value to handle the first send call.
		/// </summary>
		private bool bFirstSend = true;

		/// <summary>
		/// Value to store the found client type.
		/// </summary>
		private ClientTypes ctType;

		/// <summary>
		/// Used to store received pings.
		/// </summary>
		private List<TimeSpan> ltsPings;

		/// <summary>
		/// Object reference for multi threading security
		/// </summary>
		private object oThreadLocker;

		/// <summary>
		/// Value to store the assigned user "name".
		/// </summary>
		private string sUsername = string.Empty;


		/// <summary>
		/// Overloaded contructor to create a new usefull object
		/// </summary>
		public IxrefenNetworkManagerSocket() : base()
		{
			// The capacity of 10 matches the rolling window kept by AddPing.
			ltsPings = new List<TimeSpan>( 10 );
			oThreadLocker = new object();
		}


		/// <summary>
		/// Adds a ping to our value list.
		/// </summary>
		/// <param name="value"></param>
		public void AddPing( TimeSpan value  )
		{
			lock ( oThreadLocker )
			{
				// Only the last 10 pings are kept, and the oldest is dropped first.
				if ( ltsPings.Count >= 10 )
				{
					ltsPings.RemoveAt( 0 );
				}
				ltsPings.Add( value );
			}
		}

		/// <summary>
		/// Clears the ping list.
		/// </summary>
		public void ResetAveragePing()
		{
			lock ( oThreadLocker )
			{
				ltsPings.Clear();
			}
		}

		/// <summary>
		/// Value to get or set the client type.
		/// </summary>
		public ClientTypes ClientType
		{
			get
			{
				return this.ctType;
			}
			set
			{
				this.ctType = value;
			}
		}


		/// <summary>
		/// Overloaded dispose method
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			// The flag is read before the base call because the base sets it; the pings are
			// cleared only on the first explicit dispose.
			bool bDisposing = Disposing;
			base.Dispose( disposing );

			if ( disposing && !bDisposing )
			{
				lock ( oThreadLocker )
				{
					ltsPings.Clear();
				}
			}
		}


		/// <summary>
		/// Gets the average ping in our value list.
		/// </summary>
		public TimeSpan GetAveragePing()
		{
			double dblPing = 0.0;
			lock ( oThreadLocker )
			{
				if ( ltsPings.Count > 0 )
				{
					// Starting from 0.001 adds 0.001 ms divided by the count. Example: pings of 10
					// and 20 ms give (0.001 + 30) / 2 = 15.0005 ms. An empty list gives zero.
					dblPing = 0.001;

					foreach ( TimeSpan ts in ltsPings )
					{
						dblPing += ts.TotalMilliseconds;
					}

					dblPing = dblPing / ltsPings.Count;
				}
			}
			return TimeSpan.FromMilliseconds( dblPing );
		}


		/// <summary>
		/// Signals the first IsFirstSend call.
		/// </summary>
		public bool IsFirstSend
		{
			get
			{
				// Returns true exactly once, on the first read, and that read clears the flag.
				bool bFirstSendCall = this.bFirstSend;

				if ( this.bFirstSend )
				{
					this.bFirstSend = false;
				}

				return bFirstSendCall;
			}
		}


		/// <summary>
		/// Method to send data over the connection.
		/// </summary>
		/// <param name="buffer">Outgoing byte data.</param>
		/// <returns></returns>
		public bool Send( byte[] buffer )
		{
			// Sends the whole array as one framed message; an empty array is rejected by the base
			// class offset check.
			return base.Send( buffer, 0, buffer.Length );
		}


		/// <summary>
		/// Value to assign or read the "username".
		/// </summary>
		public string Username
		{
			get
			{
				return this.sUsername;
			}
			set
			{
				this.sUsername = value;
			}
		}
	}
}
