/*
 * SoundManager raises this on every start and kill, always passing volume 0.
 */
namespace Common.Wrappers
{
    public delegate void SoundUpdateEvent(SoundManager sender, string name, SoundManager.SoundUpdateEventType type, double pan, double volume);
}
