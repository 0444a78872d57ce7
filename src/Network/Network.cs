/*
 * Packet contract that serialises and deserialises through StreamHelper, plus an asynchronous
 * send/receive callback whose state exposes AsyncState.
 */
namespace Common.Network
{
    public interface INetworkPacket
    {
        void Serialize(Common.IO.StreamHelper stream);
        void Deserialize(Common.IO.StreamHelper stream);
    }

    public delegate void AsyncSendReceiveCallback(IAsyncSendReceiveState state);

    public interface IAsyncSendReceiveState
    {
        object AsyncState { get; }
    }


}
