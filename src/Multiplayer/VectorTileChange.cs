/*
 * Delegate for a change at tile X, Y, carrying raw bytes.
 */
namespace Common.Multiplayer
{
    public delegate void VectorTileChange(int X, int Y, byte[] data);
}
