/*
 * Declares an asynchronous decompression callback whose state exposes a From stream, a To stream
 * and an AsyncState object.
 */
namespace Common.Compression
{
    public delegate void DeCompressCallback(IAsyncDeCompressState state);
    public interface IAsyncDeCompressState
    {
        System.IO.Stream From { get; }
        System.IO.Stream To { get; }
        object AsyncState { get; }
    }
}
