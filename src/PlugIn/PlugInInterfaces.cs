/*
 * Declares the client simulation plug-in contract. Connect hands it the host form, menu strip,
 * network client and sound manager. It exposes an error flag and message with a reset, and
 * wait-complete and user-active events.
 */
using System.Windows.Forms;
using Common.Network;
using Common.Wrappers;

namespace Common.PlugIn
{
    public delegate void WaitComplete();
    public delegate void UserActive();

    public interface IPlugInClientSimulation
    {
        void Connect(Form mainform, MenuStrip menuStrip, NetworkManagerClient client, SoundManager soundmanager);
        void Disconnect();
        bool IsError { get; }
        string Error { get; }
        void ErrorReset();
        event WaitComplete onWaitComplete;
        event UserActive onUserActive;
    }
}
