/*
 * Internal worker states numbered 0 to 4, from GetNextWork to WorkDone.
 */
namespace Common.Threading
{
    internal enum BackgroundHelperState
    {
        GetNextWork = 0,
        GoingToSleep = 1,
        Sleeping = 2,
        Working = 3,
        WorkDone = 4
    }
}
