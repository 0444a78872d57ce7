namespace Common.Network.Connection
{
    /// <summary>
    ///  The state of the underlying TCP connection
    /// </summary>
    public enum TCPConnectionState
    {
        /// <summary>
        ///  Underlying TCP socket connection is accepting a connection.
        /// </summary>
        Accepting = 0,

        /// <summary>
        ///  Underlying TCP socket connection is disconnected.
        /// </summary>
        Disconnected = 1,

        /// <summary>
        ///  Underlying TCP socket connection is connecting.
        /// </summary>
        Connecting = 2,

        /// <summary>
        ///  Underlying TCP socket connection is connected.
        /// </summary>
        Connected = 3,

        /// <summary>
        ///  Underlying TCP socket connection is binding to a network interface.
        /// </summary>
        Binding = 4,

        /// <summary>
        ///  Underlying TCP socket connection is bounded to a network interface.
        /// </summary>
        Bound = 5,

        /// <summary>
        ///  Underlying TCP socket connection is listening for connections.
        /// </summary>
        Listening = 6
    }
}
