/*
 * Checks the console screen, LCD timer, scroll sheet, credits roller and a set of small painted
 * controls by showing each one and reading back pixels or positions. The class joins the serial
 * Drawing collection defined beside DrawingTests. Helpers build solid bitmaps, snapshot a control
 * with DrawToBitmap, and count orange pixels using DrawingTests.Count. BitmapResources lets
 * LCDTimer load its images from an in-memory dictionary. Each digit image is tinted differently,
 * so one pixel read back tells which digit a slot shows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Common.Controls;
using Common.UI;
using Common.Widgets;
using Xunit;

namespace Common.Tests
{
    [Collection("Drawing")]
    public class ControlTests
    {
        /// <summary>Bitmaps by name, as a caller's resource file would give them.</summary>
        private class BitmapResources : ResourceManager
        {
            /// <summary>
            /// Keyed by resource name. GetObject uses the dictionary indexer, so a name the test
            /// never added throws KeyNotFoundException.
            /// </summary>
            public readonly Dictionary<string, Bitmap> Items = new Dictionary<string, Bitmap>();
            public override object GetObject(string name) { return Items[name]; }
        }

        /// <summary>
        /// Returns a new bitmap cleared to one colour; the caller owns and disposes it.
        /// </summary>
        private static Bitmap Solid(int w, int h, Color c)
        {
            Bitmap bmp = new Bitmap(w, h);
            using (Graphics g = Graphics.FromImage(bmp)) g.Clear(c);
            return bmp;
        }

        /// <summary>
        /// Renders c at its current size into a new bitmap that the caller must dispose.
        /// </summary>
        private static Bitmap Snap(Control c)
        {
            Bitmap bmp = new Bitmap(c.Width, c.Height);
            c.DrawToBitmap(bmp, new Rectangle(0, 0, c.Width, c.Height));
            return bmp;
        }

        /// <summary>
        /// Counts pixels in r with strong red and little blue. Text written on the console screen
        /// counts; a cleared screen gives zero.
        /// </summary>
        private static int Orange(Bitmap bmp, Rectangle r)
        {
            return DrawingTests.Count(bmp, r, c => c.R > 150 && c.B < 80);
        }

        [Fact]
        public void ConsoleScreenShowsWritesAndClears()
        {
            TestUtil.OnUiThread(() =>
            {
                using (var window = new ConsoleScreenWindow())
                {
                    window.Show();
                    ConsoleScreen screen = window.consoleScreen1;
                    // The first child is a PictureBox whose Image is the drawing surface. The test
                    // keeps this one reference and expects later writes to appear in it without a
                    // new snapshot.
                    Bitmap canvas = (Bitmap)((PictureBox)screen.Controls[0]).Image;
                    // ScreenFont is a private field, so it is read and replaced through
                    // reflection.
                    FieldInfo field = typeof(ConsoleScreen).GetField("ScreenFont", BindingFlags.NonPublic | BindingFlags.Instance);
                    Font font = (Font)field.GetValue(screen);
                    Assert.Equal("DejaVu Sans Mono", font.FontFamily.Name);
                    Assert.Equal(12f, font.Size);
                    // libgdiplus draws a private font's glyphs as boxes or not at all at random, so a system font stands in.
                    field.SetValue(screen, new Font(FontFamily.GenericMonospace, 9));
                    // Characters sit in 8 px columns and 14 px rows.
                    Func<int, int, int> cell = (c, r) => Orange(canvas, new Rectangle(c * 8, r * 14, 8, 14));
                    screen.WriteLine("HELLO 42");
                    // "HELLO 42" fills cells 0-4 and 6-7, while the space in cell 5 stays dark,
                    // which gives #####.##.
                    Assert.Equal("#####.##", string.Concat(Enumerable.Range(0, 8).Select(c => cell(c, 0) > 0 ? "#" : ".")));
                    // Nothing is drawn past the eighth character, from x 64 on.
                    Assert.Equal(0, Orange(canvas, new Rectangle(64, 0, canvas.Width - 64, 14)));
                    screen.Write("X");
                    // WriteLine moved the cursor to row 1, so the next Write lands at column 0 of
                    // row 1.
                    Assert.True(cell(0, 1) > 0);
                    // Row 2, starting at y 28, stays empty.
                    Assert.Equal(0, Orange(canvas, new Rectangle(0, 28, canvas.Width, 14)));
                    screen.Clear();
                    Assert.Equal(0, Orange(canvas, new Rectangle(0, 0, canvas.Width, canvas.Height)));

                    TextBox box = window.Controls.OfType<TextBox>().Single();
                    Func<string, Button> button = text => window.Controls.OfType<Button>().Single(b => b.Text == text);
                    // The window's buttons write the box's text. After Clear, WriteLine with M and
                    // then Write with N should put M at row 0 and N at row 1, both in column 0,
                    // and leave the box empty.
                    box.Text = "M";
                    button("WriteLine").PerformClick();
                    box.Text = "N";
                    button("Write").PerformClick();
                    Assert.Equal("", box.Text);
                    Assert.True(cell(0, 0) > 0 && cell(0, 1) > 0);
                    Assert.Equal(0, cell(1, 0) + cell(1, 1));
                    button("Clear").PerformClick();
                    Assert.Equal(0, Orange(canvas, new Rectangle(0, 0, canvas.Width, canvas.Height)));
                }
            });
        }

        [Fact]
        public void LcdTimerShowsTimeAndBlanks()
        {
            // Eleven images per size: digits 0-9 have a red channel of 20 times the digit, and
            // blank is white. A pixel's red divided by 20 gives the digit, and blue 255 marks a
            // blank; digit 7 is red 140, for example.
            var res = new BitmapResources();
            for (int d = 0; d <= 10; d++)
            {
                string n = d == 10 ? "blank" : d.ToString();
                Color c = d == 10 ? Color.White : Color.FromArgb(20 * d, 100, 0);
                res.Items["lcd_large_" + n] = Solid(17, 23, c);
                res.Items["lcd_small_" + n] = Solid(12, 15, c);
            }
            res.Items["lcd_face_plate"] = Solid(200, 130, Color.Black);
            res.Items["lcd_base"] = Solid(122, 28, Color.Gray);
            // Each slot's middle on the face plate: the LCD strip sits at (37, 84).
            Point[] slots = { new Point(51, 98), new Point(67, 98), new Point(95, 98), new Point(112, 98), new Point(136, 101), new Point(150, 101) };
            TestUtil.OnUiThread(() =>
            {
                using (var lcd = new LCDTimer(res))
                {
                    lcd.Show();
                    // The window takes its client size from the 200x130 face plate image.
                    Assert.Equal(new Size(200, 130), lcd.ClientSize);
                    Func<string> shown = () =>
                    {
                        using (Bitmap bmp = new Bitmap(200, 130))
                        {
                            lcd.DrawToBitmap(bmp, new Rectangle(0, 0, 200, 130));
                            // One character per slot: - where the pixel is the white blank image,
                            // otherwise the digit recovered from red.
                            return string.Concat(slots.Select(p => bmp.GetPixel(p.X, p.Y)).Select(c => c.B == 255 ? "-" : (c.R / 20).ToString()));
                        }
                    };
                    // The six slots show hours, minutes and seconds, two digits each, so 14:07:59
                    // reads 140759.
                    lcd.LCDTime = new DateTime(2020, 1, 1, 14, 7, 59);
                    Assert.Equal("140759", shown());
                    lcd.Clear();
                    Assert.Equal("------", shown());
                    lcd.LCDTime = new DateTime(2020, 1, 1, 23, 58, 1);
                    Assert.Equal("235801", shown());
                    // Once State is Off every slot is blank, and a time set while Off stays
                    // hidden. When State is On again that time appears, leading zero included.
                    lcd.State = LCDTimer.LCDState.Off;
                    Assert.Equal("------", shown());
                    lcd.LCDTime = new DateTime(2020, 1, 1, 9, 30, 0);
                    Assert.Equal("------", shown());
                    lcd.State = LCDTimer.LCDState.On;
                    Assert.Equal("093000", shown());
                }
            });
        }

        [Fact]
        public void ScrollSheetMovesImage()
        {
            TestUtil.OnUiThread(() =>
            {
                using (var sheet = new ScrollSheet())
                {
                    // Forward(10) followed by Reverse() without a count leaves position 9, so the
                    // parameterless Reverse steps back by one.
                    sheet.Image = new Bitmap(1000, 210);
                    sheet.Forward(10);
                    sheet.Reverse();
                    Assert.Equal(9, sheet.Position);
                    // Configure(2) is expected to move the position to two sheet widths.
                    sheet.Configure(2);
                    Assert.Equal(2 * sheet.Width, sheet.Position);

                    sheet.Orientation = Orientation.Vertical;
                    // After switching to vertical and loading a new image, the position is
                    // expected to be two sheet heights, the configured 2 applied along the new
                    // axis.
                    sheet.Image = new Bitmap(246, 500);
                    Assert.Equal(2 * sheet.Height, sheet.Position);
                    // Both moves are clamped: going far past the end stops at the image height
                    // minus the sheet height, and going far back stops at 0.
                    sheet.Forward(1000);
                    Assert.Equal(500 - sheet.Height, sheet.Position);
                    sheet.Reverse(1000);
                    Assert.Equal(0, sheet.Position);
                }
            });
        }

        [Fact]
        public void CreditsScrollsItsText()
        {
            TestUtil.OnUiThread(() =>
            {
                using (var form = new Form())
                {
                    var credits = new Credits();
                    form.Controls.Add(credits);
                    // The RTF text is set before the form is shown; the RichTextBox sits inside
                    // the control's first child.
                    credits.RTFCreditText = @"{\rtf1\ansi Thanks to everyone\par}";
                    form.Show();
                    RichTextBox text = credits.Controls[0].Controls.OfType<RichTextBox>().Single();
                    Assert.Contains("Thanks to everyone", text.Text);
                    int top = text.Top;
                    // Scrolling is detected as the text box moving more than 3 pixels up from its
                    // start; PumpUntil is given 30000 as its limit.
                    Assert.True(TestUtil.PumpUntil(() => text.Top < top - 3, 30000));
                }
            });
        }

        [Fact]
        public void SmallControlsDoWhatTheyAreFor()
        {
            TestUtil.OnUiThread(() =>
            {
                using (var form = new Form { ClientSize = new Size(300, 300), BackColor = Color.White })
                {
                    var plain = new Panel();
                    // DoubleBuffered is a protected property, so the value Enable set is read back
                    // through reflection.
                    DoubleBuffer.Enable(plain);
                    Assert.True((bool)typeof(Control).GetProperty("DoubleBuffered", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(plain));

                    // A 2x1 black-and-white image is stretched to 40x10. Nearest neighbour keeps a
                    // hard edge at x 20, so x 18 is pure black and x 21 pure white, where
                    // smoothing would blend them.
                    Bitmap two = new Bitmap(2, 1);
                    two.SetPixel(0, 0, Color.Black);
                    two.SetPixel(1, 0, Color.White);
                    var box = new InterpolationBox { Size = new Size(40, 10), SizeMode = PictureBoxSizeMode.StretchImage, Image = two, BorderStyle = BorderStyle.None };
                    box.Interpolation = InterpolationMode.NearestNeighbor;
                    // The snapshot below still expects the hard edge after Interpolation is set to
                    // Invalid.
                    box.Interpolation = InterpolationMode.Invalid;
                    var text = new BorderTextBox { Location = new Point(0, 50), Width = 100, ControlBorders = BorderTextBox.Borders.Top };
                    var panel = new RoundedPanel { Location = new Point(0, 100), Size = new Size(100, 50), BackColor = Color.Red };
                    var scroll = new ScrollableControlEx { Location = new Point(150, 0), Size = new Size(100, 100), AutoScroll = true };
                    scroll.Controls.Add(new Button { Location = new Point(0, 500) });
                    // Each control moves into a holder panel at the control's old place and sits
                    // at (0,0) inside it.
                    foreach (Control c in new Control[] { box, text, panel, scroll })
                    {
                        var holder = new Panel { Location = c.Location, Size = c.Size };
                        c.Location = Point.Empty;
                        holder.Controls.Add(c);
                        form.Controls.Add(holder);
                    }
                    form.Show();
                    // Lets pending paint messages run before the snapshots and the screen copy.
                    TestUtil.Pump(100);

                    using (Bitmap bmp = Snap(box))
                    {
                        Assert.Equal(Color.FromArgb(255, 0, 0, 0), bmp.GetPixel(18, 5));
                        Assert.Equal(Color.FromArgb(255, 255, 255, 255), bmp.GetPixel(21, 5));
                    }
                    // A TextBox paints itself, so OnPaint is raised here as a user-painting host would.
                    using (Bitmap bmp = new Bitmap(text.Width, text.Height))
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        typeof(Control).GetMethod("OnPaint", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(text, new object[] { new PaintEventArgs(g, new Rectangle(Point.Empty, text.Size)) });
                        // Only the top border is set, so the top row is ControlDark and the bottom
                        // row is not.
                        Assert.Equal(SystemColors.ControlDark.ToArgb(), bmp.GetPixel(50, 0).ToArgb());
                        Assert.NotEqual(SystemColors.ControlDark.ToArgb(), bmp.GetPixel(50, text.Height - 1).ToArgb());
                    }
                    // Repeats the check on the pixels actually on screen, copied from the client
                    // area's screen position, which needs the form shown and painted.
                    using (Bitmap bmp = new Bitmap(text.ClientSize.Width, text.ClientSize.Height))
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        g.CopyFromScreen(text.PointToScreen(Point.Empty), Point.Empty, text.ClientSize); // and on screen
                        Assert.Equal(SystemColors.ControlDark.ToArgb(), bmp.GetPixel(50, 0).ToArgb());
                        Assert.NotEqual(SystemColors.ControlDark.ToArgb(), bmp.GetPixel(50, bmp.Height - 1).ToArgb());
                    }
                    panel.Paint += (s, e) => e.Graphics.FillRectangle(Brushes.Blue, 20, 20, 5, 5);
                    using (Bitmap bmp = Snap(panel))
                    {
                        // The middle of the panel shows its red BackColor.
                        Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(50, 25).ToArgb());
                        Assert.Equal(Color.Blue.ToArgb(), bmp.GetPixel(22, 22).ToArgb()); // a Paint handler draws over it
                        Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(0, 0).ToArgb()); // round corners show the form
                        Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(99, 49).ToArgb());
                    }
                    using (Bitmap bmp = new Bitmap(100, 50))
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        // A partial repaint fills the panel's rounded rectangle, not the clip's.
                        typeof(Control).GetMethod("OnPaint", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(panel, new object[] { new PaintEventArgs(g, new Rectangle(40, 0, 60, 50)) });
                        // (41,1) is inside the clip and on the straight top edge of the rounded
                        // shape, so it must be red.
                        Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(41, 1).ToArgb());
                    }

                    int wheels = 0;
                    scroll.MouseWheel += (s, e) => wheels++;
                    // A mouse-wheel message with -120 in the high word of wParam, one notch toward
                    // the user.
                    var msg = Message.Create(scroll.Handle, 0x020A, (IntPtr)(-120 << 16), IntPtr.Zero);
                    // WndProc is protected, so reflection delivers the message straight to the
                    // control.
                    typeof(Control).GetMethod("WndProc", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(scroll, new object[] { msg });
                    Assert.Equal(1, wheels);
                    // Scrolling down makes AutoScrollPosition.Y negative; the button at y 500
                    // gives the control room to scroll.
                    Assert.True(scroll.AutoScrollPosition.Y < 0);
                }
            });
        }
    }
}
