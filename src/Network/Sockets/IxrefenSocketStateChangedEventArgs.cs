/*
 * Holds a pair of this namespace's IxrefenSocketState values, set once in the constructor and read
 * through getters. It is a separate type from the Broadcast namespace's class of the same name.
 */
namespace Common.Network.Sockets
{
	/// <summary>
	/// Old and new state for the OnStateChanged event.
	/// </summary>
	public class IxrefenSocketStateChangedEventArgs : System.EventArgs
	{
		private IxrefenSocketState ssOldState;
		private IxrefenSocketState ssNewState;

		public IxrefenSocketStateChangedEventArgs( IxrefenSocketState oldstate, IxrefenSocketState newstate )
		{
			ssOldState = oldstate;
			ssNewState = newstate;
		}

		public IxrefenSocketState OldState
		{
			get { return ssOldState; }
		}

		public IxrefenSocketState NewState
		{
			get { return ssNewState; }
		}
	}
}
