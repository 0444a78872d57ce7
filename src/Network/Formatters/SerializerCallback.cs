/*
 * Asynchronous serializer callback whose state exposes only an AsyncState object.
 */
namespace Common.Network.Formatters
{
    public interface ISerializerAsyncState { object AsyncState { get; } }
    public delegate void SerializerCallback(ISerializerAsyncState state);
}
