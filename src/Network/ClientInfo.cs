namespace Common.Network
{
    /// <summary>
    /// A snapshot of an authenticated client of NetworkManagerServer.
    /// </summary>
    public class ClientInfo
    {
        internal ClientInfo(NetworkManagerConnection connection)
        {
            this.Address = connection.Address;
            this.Username = connection.Username;
        }

        public string Address { get; private set; }

        public string Username { get; private set; }
    }
}
