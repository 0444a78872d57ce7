// Placeholder until the DirectSound group (issue 10) brings in Wrappers/WrappersSoundManager.cs:
// only the enum that SoundUpdatePacket and SoundUpdateEventArgs (and so NetworkManagerClient)
// use, as it stands there. Common.csproj leaves this file out once ../stubs/DirectSound.cs exists;
// delete it together with that line when the group comes in.
namespace Common.Wrappers
{
    public class SoundManager
    {
        public enum SoundUpdateEventType
        {
            Start,
            StartRepeating,
            Kill,
            KillRepeating,
        }
    }
}
