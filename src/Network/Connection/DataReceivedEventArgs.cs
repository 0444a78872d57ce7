namespace Common.Network.Connection
{
    /// <summary>
    /// Reports a completed receive.
    /// </summary>
    public class DataReceivedEventArgs : ErrorEventArgs
    {
        internal DataReceivedEventArgs(AsyncNetworkState state)
            : base(state)
        {
        }
    }
}
