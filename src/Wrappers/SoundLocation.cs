namespace Common.Wrappers
{
    /// <summary>
    /// Where a sound plays from: volume from 0 to 100 and pan from -10000 (left) to 10000 (right).
    /// </summary>
    public struct SoundLocation
    {
        public double volume;
        public double pan;
    }
}
