/*
 * Declares timing callback signatures. Completion takes no arguments. Day, minute, resume and
 * pause take only the sender. The tick is EventHandler-shaped, time changes carry
 * TimeChangeEventArgs, and speed changes pass the new and previous multipliers.
 */
using System;

namespace Common.Helpers
{

    public delegate void Complete();
    public delegate void OnNewDay(object sender);
    public delegate void OnNewMinute(object sender);
    public delegate void SimTimerTick(object sender, EventArgs e);
    public delegate void OnResume(object sender);
    public delegate void OnPause(object sender);
    /// <summary>
    /// Any set subscriber may interrupt a change.
    /// </summary>
    public delegate void TimeChange(object sender, TimeChangeEventArgs e);
    public delegate void SpeedMultiplierChange(object sender, double multiplier, double previous);
}
