/*
 * Carries the state a TCP connection left and the state it entered; only code in this assembly can
 * create one.
 */
using System;

namespace Common.Network.Connection
{
    public class TCPStateChangedEventArgs : System.EventArgs
    {
        internal TCPStateChangedEventArgs(TCPConnectionState newstate, TCPConnectionState oldstate)
            : base()
        {
            this.NewState = newstate;
            this.OldState = oldstate;
        }


        public TCPConnectionState NewState { get; protected set; }
        public TCPConnectionState OldState { get; protected set; }
    }
}
