/*
 * A timetable entry made of a time, a train name and a platform. The two-argument constructor
 * stores an empty platform. SortByTime compares only the time of day, so entries on different
 * dates interleave by clock time. ToString shows the time as 24-hour "HH:mm".
 */
using System;
using System.Diagnostics;

namespace Common.UI.Timetable
{
    [DebuggerDisplay("{Train}: {Time} {Platform}")]
    public class TimetableSheetItem
    {
        public DateTime Time{ get; set; }
        public string Train { get; set; }
        public string Platform { get; set; }

        public TimetableSheetItem(DateTime time, string train, string platform)
        {
            this.Time = time;
            this.Train = train;
            this.Platform = platform;
        }

        public TimetableSheetItem(DateTime time, string train)
        {
            this.Time = time;
            this.Train = train;
            this.Platform = string.Empty;
        }

        internal static int SortByTime(TimetableSheetItem A, TimetableSheetItem B)
        {
            return A.Time.TimeOfDay.CompareTo(B.Time.TimeOfDay);
        }

        public override string ToString()
        {
            return string.Format("{0}: {1} {2}", Train, Time.ToString("HH:mm"), Platform);
        }
    }
}
