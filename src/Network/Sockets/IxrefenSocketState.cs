namespace Common.Network.Sockets
{
    /// <summary>
    /// Same names and numbers as the Broadcast namespace's IxrefenSocketState, but a separate type.
    /// Converting between them needs a cast.
    /// </summary>
    public enum IxrefenSocketState
    {
        /// <summary>
        /// The underlying system <see cref="System.Net.Sockets.Socket" /> is accepting a new connection.
        /// </summary>
        Accepting = 0,

        /// <summary>
        /// The underlying system <see cref="System.Net.Sockets.Socket" /> is binding to a <see cref="System.Net.EndPoint" />.
        /// </summary>
        Binding = 1,

        /// <summary>
        /// The underlying system <see cref="System.Net.Sockets.Socket" /> is closed.
        /// </summary>
        Closed = 2,

        /// <summary>
        /// The underlying system <see cref="System.Net.Sockets.Socket" /> is connecting to a remote host.
        /// </summary>
        Connecting = 3,

        /// <summary>
        /// The underlying system <see cref="System.Net.Sockets.Socket" /> is connected to a remote host.
        /// </summary>
        Connected = 4,

        /// <summary>
        /// Resolving DNS.
        /// </summary>
        DNSResolving = 5,

        /// <summary>
        /// The underlying system <see cref="System.Net.Sockets.Socket" /> is listening for connections.
        /// </summary>
        Listening = 6,
    }
}
