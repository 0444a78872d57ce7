/*
 * Track bar item states, whose numbering skips 4, and combinable Flags draw parts, e.g.
 * Thumb|Channel = 6.
 */
using System;

namespace Common.Widgets
{
    public enum TrackBarItemState
    {
        Normal = 1,
        Hot = 2,
        Active = 3,
        Disabled = 5
    }

    [Flags]
    public enum TrackBarOwnerDrawParts
    {
        None = 0,
        Ticks = 0x1,
        Thumb = 0x2,
        Channel = 0x4
    }
}
