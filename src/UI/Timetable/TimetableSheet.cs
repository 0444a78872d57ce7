/*
 * Draws a timetable column. Items are copied and sorted by time of day. DrawToGraphics keeps the
 * items whose clock time lies in the window, ignoring the date. DrawColumn then draws a central
 * minute scale with one row per minute and writes each train name beside its minute with a leader
 * line from the left edge. The platform column lines appear only when ShowPlatforms is set, and
 * Platform text is never drawn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Common.UI.Timetable
{
    public class TimetableSheet
    {

        private static Color BACKCOLOR = Color.White;
        private static Color FORECOLOR = Color.Black;
        private List<TimetableSheetItem> items;

        public bool ShowPlatforms { get; set; }

        public TimetableSheet(List<TimetableSheetItem> Items)
        {            
            // Copies the list so sorting does not reorder the caller's list.
            this.items = new List<TimetableSheetItem>(Items);
            items.Sort(TimetableSheetItem.SortByTime);
        }

        public void DrawToGraphics(Graphics g, RectangleF bounds, DateTime startTime, DateTime endTime)
        {
            // Only clock times are compared. A window that crosses midnight, such as 23:50 to
            // 00:10, matches no items and gives a negative duration.
            List<TimetableSheetItem> shownItems = this.items.FindAll(i => i.Time.TimeOfDay >= startTime.TimeOfDay && i.Time.TimeOfDay <= endTime.TimeOfDay);
            
            double duration = endTime.TimeOfDay.TotalMinutes - startTime.TimeOfDay.TotalMinutes;

            g.Clear(BACKCOLOR);
            // Passes minutes since midnight. 08:55 to 09:10 gives rows 535..550, labelled 55..59
            // then 00..10.
            this.DrawColumn(g, bounds, shownItems, (int)startTime.TimeOfDay.TotalMinutes, (int)duration);
        }

        

        private void DrawColumn(Graphics g, RectangleF bounds, List<TimetableSheetItem> shownItems, int startMinute, int numMinutes)
        {
            // A 300-pixel-high area showing 15 minutes gives 20 pixels per minute, and the height
            // never drops below 1 pixel. A negative minute count is treated as 1.
            float minuteHeight = Math.Max(bounds.Height/ Math.Max(numMinutes, 1), 1);
            using (Pen p = new Pen(FORECOLOR))
            using (Brush b = new SolidBrush(FORECOLOR))
            using (Font f = new Font(FontFamily.GenericSansSerif, minuteHeight*0.5f))
            {
                SizeF charSize = g.MeasureString("88", f);
                float platformWidth = charSize.Width * 2.5f;
                g.DrawLine(p, new PointF(bounds.Left, bounds.Top), new PointF(bounds.Left, bounds.Bottom));
                g.DrawLine(p, new PointF(bounds.Right - 1, bounds.Top), new PointF(bounds.Right - 1, bounds.Bottom));

                // The scale column is centred and as wide as "88" in the minute font, with leftx
                // and rightx as its edges.
                float leftx = bounds.Left + (bounds.Width / 2) - (charSize.Width / 2);
                float rightx = bounds.Right - (bounds.Width / 2) + (charSize.Width / 2);
                g.DrawLine(p, new PointF(leftx, bounds.Top), new PointF(leftx, bounds.Bottom));
                g.DrawLine(p, new PointF(rightx, bounds.Top), new PointF(rightx, bounds.Bottom));

                if (ShowPlatforms)
                {
                    g.DrawLine(p, new PointF(leftx - platformWidth, bounds.Top), new PointF(leftx - platformWidth, bounds.Bottom));
                    g.DrawLine(p, new PointF(rightx + platformWidth, bounds.Top), new PointF(rightx + platformWidth, bounds.Bottom));
                }

                // The loop is inclusive, so 15 minutes draw 16 labels and lines. The last line
                // sits on the bottom edge, and its label falls just below the bounds.
                for (int min = startMinute; min <= startMinute + numMinutes; min++)
                {
                    int minMod60 = min % 60;
                    string val = minMod60.ToString();
                    // Only zero is padded: minute 5 is written as "5", but minute 0 becomes "00".
                    if (minMod60 == 0)
                        val = "00";
                    g.DrawStringAligned(val, f, b, bounds.Left + (bounds.Width * 0.5f), bounds.Top + ((min - startMinute) + 0.45f) * minuteHeight, GraphicsExtension.Alignment.Centered);

                    float height = bounds.Top + (min - startMinute) * minuteHeight;
                    g.DrawLine(p, new PointF(bounds.Left + (bounds.Width / 2) - (charSize.Width / 2), height), new PointF(bounds.Right - (bounds.Width / 2) + (charSize.Width / 2), height));
                }

                using (Font itemFont = new Font(FontFamily.GenericSansSerif, minuteHeight * 0.7f))
                {
                    foreach (TimetableSheetItem i in shownItems)
                    {
                        // Seconds are dropped and the name is centred in its minute row. A train
                        // at 09:03:40 in a window from 08:55 goes in row 8, at Top + 8.5 rows.
                        float pos = bounds.Top + (((int)i.Time.TimeOfDay.TotalMinutes - startMinute) + 0.5f) * minuteHeight;
                        g.DrawStringAligned(i.Train, itemFont, b, leftx - platformWidth, pos, GraphicsExtension.Alignment.TopLeft);
                        g.DrawLine(p, new PointF(bounds.Left, pos), new PointF(leftx, pos));
                    }
                }
            }
        }
    }
}
