namespace Common.Network.Connection
{
    using System;

    /// <summary>
    /// Reports a completed send and the number of bytes it sent.
    /// </summary>
    public class DataSentEventArgs : ErrorEventArgs
    {
        internal DataSentEventArgs(AsyncNetworkState state)
            : base(state)
        {
            this.Count = state.Count;
        }

        public Int32 Count { get; private set; }
    }
}
