[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Common.Tests")]

namespace Common.Network.Broadcast
{
	/// <summary>
	/// The Sockets state object, with SocketState in this namespace's IxrefenSocketState.
	/// </summary>
	class IxrefenSocketAsyncState : Common.Network.Sockets.IxrefenSocketAsyncState
	{
		public IxrefenSocketAsyncState(int buffersize) : base(buffersize)
		{
		}

		public new IxrefenSocketState SocketState
		{
			get { return (IxrefenSocketState)base.SocketState; }
			set { base.SocketState = (Common.Network.Sockets.IxrefenSocketState)value; }
		}
	}
}
