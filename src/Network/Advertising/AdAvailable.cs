/*
 * Notification delegate whose only argument is the AdManager sender.
 */
namespace Common.Network.Advertising
{
    public delegate void AdAvailable(AdManager sender);
}
