/*
 * Checks the drawing helpers, the point extensions and several Windows Forms controls by drawing
 * them and reading pixels back. Ink finds the bounding box of all pixels that differ from a
 * background colour. DrawText puts Ink around a fresh white canvas, so the text tests can compare
 * where the glyphs landed with the bounds the helpers report. The form test builds a ListView, a
 * SuperListBox and a SuperPanel holding a KeyCanvas, shows the form, and then checks sorting,
 * owner drawing, key handling and screen centring in turn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Common.Helpers;
using Xunit;

namespace Common.Tests
{
    public class ControlHelperTests
    {
        /// <summary>
        /// Scans every pixel of area and returns the smallest rectangle holding each pixel whose
        /// ARGB differs from background, or Rectangle.Empty when none does. It compares ToArgb
        /// values because Color equality also compares colour names, so a named colour and a pixel
        /// with the same value would not match.
        /// </summary>
        private static Rectangle Ink(Bitmap bitmap, Rectangle area, Color background)
        {
            // The start values are inverted so the first ink pixel sets all four edges; if right
            // is still -1 after the scan, nothing was found.
            int left = int.MaxValue, top = int.MaxValue, right = -1, bottom = -1;
            for (int x = area.Left; x < area.Right; x++)
                for (int y = area.Top; y < area.Bottom; y++)
                    if (bitmap.GetPixel(x, y).ToArgb() != background.ToArgb())
                    {
                        left = Math.Min(left, x); top = Math.Min(top, y);
                        right = Math.Max(right, x); bottom = Math.Max(bottom, y);
                    }
            // Right and bottom hold inclusive pixel indices, so one is added to make the edges
            // exclusive; ink only at (5,7) gives a 1x1 rectangle at (5,7).
            return right < 0 ? Rectangle.Empty : Rectangle.FromLTRB(left, top, right + 1, bottom + 1);
        }

        /// <summary>
        /// Runs draw on a white 300x300 bitmap with a 20-pixel sans-serif font and returns the ink
        /// box; the bitmap, graphics and font are disposed before the caller uses the result.
        /// </summary>
        private static Rectangle DrawText(Action<Graphics, Font> draw)
        {
            using (Bitmap bitmap = new Bitmap(300, 300))
            using (Graphics g = Graphics.FromImage(bitmap))
            using (Font font = new Font(FontFamily.GenericSansSerif, 20, GraphicsUnit.Pixel))
            {
                // White is the background that Ink ignores, so the clear must come before draw.
                g.Clear(Color.White);
                draw(g, font);
                return Ink(bitmap, new Rectangle(0, 0, 300, 300), Color.White);
            }
        }

        [Fact]
        public void GraphicsExtensionDrawsRoundedShapesAndPlacedText()
        {
            using (Bitmap bitmap = new Bitmap(40, 40))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                // A radius-10 red fill covers the whole bitmap, then a blue radius-4 outline is
                // drawn at (10,10), 20x20. (20,1) lies on the fill's straight top edge, (20,10) on
                // the outline's top edge, and (20,20) inside the outline, where the red still
                // shows.
                g.FillRoundRectangle(Brushes.Red, new Rectangle(0, 0, 40, 40), 10);
                g.DrawRoundRectangle(Pens.Blue, 10, 10, 20, 20, 4);
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(20, 1).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(20, 10).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(20, 20).ToArgb());
                // (1,1) lies outside the radius-10 corner curve, so it keeps the new bitmap's
                // transparent pixel with alpha 0.
                Assert.Equal(0, bitmap.GetPixel(1, 1).A);
            }

            PointF anchor = new PointF(150, 150);
            RectangleF bounds = RectangleF.Empty;
            // bounds returns the box the text was placed in. Centred on (150,150), its middle must
            // lie within a pixel of the anchor, and the ink must fit inside it with one pixel of
            // slack for antialiasing.
            Rectangle centered = DrawText((g, f) => g.DrawStringAligned("WWW", f, Brushes.Black, anchor, GraphicsExtension.Alignment.Centered, out bounds));
            Assert.InRange(bounds.X + bounds.Width / 2, 149, 151);
            Assert.InRange(bounds.Y + bounds.Height / 2, 149, 151);
            Assert.True(RectangleF.Inflate(bounds, 1, 1).Contains(centered));

            // With TopLeft the text lies above and to the left of the anchor, so its ink must end
            // by (151,151); a width over 20 shows that text was actually drawn.
            Rectangle topLeft = DrawText((g, f) => g.DrawStringAligned("WWW", f, Brushes.Black, 150f, 150f, GraphicsExtension.Alignment.TopLeft));
            Assert.True(topLeft.Right <= 151 && topLeft.Bottom <= 151 && topLeft.Width > 20);

            // Rotated by 90 about the anchor, the ink starts at the anchor's row, stays left of
            // its column, and is taller than it is wide.
            Rectangle rotated = DrawText((g, f) => g.DrawStringRotated("WWW", f, Brushes.Black, anchor, 90));
            Assert.True(rotated.Top >= 149 && rotated.Right <= 151 && rotated.Height > rotated.Width);

            // Two boxes of different shapes. For each one, text drawn at the size and location
            // that FitText returns must stay inside the box, with one pixel of slack, and still
            // fill more than half of its height.
            foreach (RectangleF box in new[] { new RectangleF(20, 100, 260, 60), new RectangleF(50, 100, 200, 100) })
            {
                Rectangle fitted = DrawText((g, f) =>
                {
                    float size;
                    PointF location;
                    // The returned size is used as a pixel size, matching the pixel-unit font that
                    // DrawText supplies.
                    g.FitText("Hello", box, f.FontFamily, out size, out location);
                    using (Font fit = new Font(f.FontFamily, size, GraphicsUnit.Pixel))
                        g.DrawString("Hello", fit, Brushes.Black, location);
                });
                Assert.True(RectangleF.Inflate(box, 1, 1).Contains(fitted));
                Assert.True(fitted.Height > box.Height / 2);
            }
        }

        [Fact]
        public void PointExtensionsShiftAndMeasure()
        {
            Point p = new Point(1, 2);
            Assert.Equal(new Point(1, 5), p.ShiftV(3));
            Assert.Equal(new Point(4, 2), p.ShiftH(3));
            Assert.Equal(new Point(4, 6), p.Add(new Point(3, 4)));
            Assert.Equal(new Point(-2, -2), p.Subtract(new Point(3, 4)));
            // The midpoint of (0,0) and (3,3) is expected to be (1,1), so the halves are
            // truncated, not rounded.
            Assert.Equal(new Point(1, 1), new Point(0, 0).Midpoint(new Point(3, 3)));
            // ToPoint truncates toward zero: 1.9 gives 1 and -1.9 gives -1.
            Assert.Equal(new Point(1, -1), new PointF(1.9f, -1.9f).ToPoint());
            // Slope is dy/dx: (6-2)/(3-1) = 2. A pair with equal x gives positive infinity instead
            // of throwing.
            Assert.Equal(2f, p.Slope(new Point(3, 6)));
            Assert.Equal(float.PositiveInfinity, p.Slope(new Point(1, 9)));
        }

        /// <summary>
        /// An item whose ToString is much longer than its Name, so the list box drawing check can
        /// tell which of the two was drawn.
        /// </summary>
        private class Train
        {
            public string Name { get; set; }
            public override string ToString() { return "A train whose ToString is far wider than its name"; }
        }

        private class KeyCanvas : CanvasBox
        {
            /// <summary>
            /// Goes through IsInputKey as a real key press would, so only keys the canvas claims as
            /// input keys reach OnKeyDown.
            /// </summary>
            public void Press(Keys key) { if (IsInputKey(key)) OnKeyDown(new KeyEventArgs(key)); }
        }

        [Fact]
        public void ControlsDoTheirJobsOnAForm()
        {
            TestUtil.OnUiThread(() =>
            {
                using (Form form = new Form { ClientSize = new Size(400, 300) })
                {
                    ListView list = new ListView { View = View.Details, Bounds = new Rectangle(0, 0, 400, 100) };
                    list.Columns.Add("Train");
                    list.Columns.Add("Delay");
                    // The delays mix numbers, a word and a bracketed text, so the sorter has to
                    // rank numbers by value and place the other texts after them.
                    foreach (string delay in new[] { "10", "(none)", "9", "apple" })
                        list.Items.Add(new ListViewItem(new[] { "T" + delay, delay }));
                    SuperListBox box = new SuperListBox { DisplayMember = "Name", Bounds = new Rectangle(0, 100, 400, 100) };
                    SuperPanel panel = new SuperPanel { Bounds = new Rectangle(0, 200, 400, 100) };
                    KeyCanvas canvas = new KeyCanvas { Dock = DockStyle.Fill };
                    panel.Controls.Add(canvas);
                    form.Controls.AddRange(new Control[] { list, box, panel });
                    form.Show();

                    SmartListViewSorter sorter = new SmartListViewSorter { SortColumn = 1, Order = SortOrder.Ascending };
                    list.ListViewItemSorter = sorter;
                    list.Sort();
                    // Ascending: 9 before 10 shows the comparison is numeric, not textual. (none)
                    // after apple shows it is ranked last, even though '(' comes before letters in
                    // ordinal order.
                    Assert.Equal(new[] { "9", "10", "apple", "(none)" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
                    sorter.Order = SortOrder.Descending;
                    list.Sort();
                    // Descending reverses the whole order, (none) included.
                    Assert.Equal(new[] { "(none)", "apple", "10", "9" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));

                    box.Items.Add(new Train { Name = "IC 5" });
                    box.Items.Add("plain");
                    // Item 0 is selected, so its row is painted in the highlight colour and row 1
                    // in the box's normal back colour.
                    box.SelectedIndex = 0;
                    using (Bitmap bitmap = new Bitmap(box.Width, box.Height))
                    {
                        box.DrawToBitmap(bitmap, new Rectangle(Point.Empty, box.Size));
                        Rectangle first = box.GetItemRectangle(0), second = box.GetItemRectangle(1);
                        // Sampled 3 pixels in from the right edge of each row, away from any text.
                        Assert.Equal(SystemColors.Highlight.ToArgb(), bitmap.GetPixel(first.Right - 3, first.Top + 1).ToArgb());
                        Assert.Equal(box.BackColor.ToArgb(), bitmap.GetPixel(second.Right - 3, second.Top + 1).ToArgb());
                        Rectangle name = Ink(bitmap, first, SystemColors.Highlight);
                        // The selected row's ink is short and ends before x 80, which shows that
                        // the Name was drawn and not the long ToString.
                        Assert.True(name.Width > 5 && name.Right < 80);
                        // A plain string item has no Name property, yet some text is still drawn
                        // for it.
                        Assert.NotEqual(Rectangle.Empty, Ink(bitmap, second, box.BackColor));
                    }

                    var keys = new List<Keys>();
                    canvas.onKeyDown += (s, e) => keys.Add(e.KeyCode);
                    // The canvas must accept Tab and Escape as input keys and pass them to
                    // onKeyDown in the order they were pressed.
                    canvas.Press(Keys.Tab);
                    canvas.Press(Keys.Escape);
                    Assert.Equal(new List<Keys> { Keys.Tab, Keys.Escape }, keys);

                    using (Form child = new Form { Size = new Size(200, 100) })
                    {
                        Rectangle screen = Screen.FromControl(form).Bounds;
                        // The 200x100 child's top-left corner plus half its size, (100,50), must
                        // land within a pixel of the screen's centre.
                        Point at = ScreenHelper.CenterScreen(form, child);
                        Assert.InRange(at.X + 100 - (screen.Left + screen.Width / 2), -1, 1);
                        Assert.InRange(at.Y + 50 - (screen.Top + screen.Height / 2), -1, 1);
                    }
                }
            });
        }
    }
}
