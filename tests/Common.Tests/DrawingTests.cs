/*
 * Checks the vector and bitmap drawing code: SVG parsing and rendering in two libraries,
 * seven-segment and 7x5 dot displays, a timetable sheet and a colour progress bar. Each test
 * builds its picture in memory, draws it on a black canvas from Canvas or on a library's own
 * bitmap, and checks sample pixels with Near or counts them with Count. ControlTests uses Near and
 * Count as well. Doc turns inline SVG markup into an XmlDocument for the parsers. The
 * VectorGraphic tests also round-trip through BinaryFormatter and compare the copy's rendering
 * with the original's.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using Common.UI;
using Common.UI.Timetable;
using Xunit;

namespace Common.Tests
{
    // Under Mono, libgdiplus text drawing and Windows Forms on several threads at once go wrong
    // (nothing drawn, or a hang), so these tests run alone, after the parallel ones.
    [CollectionDefinition("Drawing", DisableParallelization = true)]
    public class DrawingCollection { }

    [Collection("Drawing")]
    public class DrawingTests
    {
        /// <summary>
        /// Parses the markup; malformed XML makes LoadXml throw XmlException.
        /// </summary>
        internal static XmlDocument Doc(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }

        /// <summary>
        /// Returns a new bitmap cleared to black, which is what the tests expect where nothing was
        /// drawn, and runs draw on it. The graphics is disposed here; the bitmap belongs to the
        /// caller.
        /// </summary>
        internal static Bitmap Canvas(int w, int h, Action<Graphics> draw)
        {
            Bitmap bmp = new Bitmap(w, h);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.Black);
                draw(g);
            }
            return bmp;
        }

        /// <summary>
        /// Every channel must be within tolerance (40 by default) and alpha above 200. Antialiased
        /// edges and slight colour shifts pass, transparent pixels do not: expected (255,0,0)
        /// accepts (230,30,10).
        /// </summary>
        internal static void Near(Color expected, Color actual, int tolerance = 40)
        {
            Assert.True(Math.Abs(expected.R - actual.R) <= tolerance && Math.Abs(expected.G - actual.G) <= tolerance
                && Math.Abs(expected.B - actual.B) <= tolerance && actual.A > 200, "expected " + expected + " got " + actual);
        }

        /// <summary>
        /// Counts the pixels in r that satisfy match; r must lie inside the bitmap, or GetPixel
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        internal static int Count(Bitmap bmp, Rectangle r, Func<Color, bool> match)
        {
            int n = 0;
            for (int x = r.Left; x < r.Right; x++)
                for (int y = r.Top; y < r.Bottom; y++)
                    if (match(bmp.GetPixel(x, y))) n++;
            return n;
        }

        [Fact]
        public void SvgGraphicRendersShapesAndRaisesLabelEvents()
        {
            // At scale 1, group A holds one of each shape kind plus text, and group LABEL holds a
            // polyline that gets a text override.
            var svg = new Common.svgops.SVGraphic(Doc("<svg width='100px' height='60px'><g id='A'>"
                + "<line x1='10' y1='10' x2='90' y2='10'/><polygon points='10,30 30,30 30,50 10,50'/>"
                + "<rect x='40' y='30' width='20' height='20' fill='#0000FF'/><ellipse cx='75' cy='40' rx='8' ry='8'/>"
                + "<circle cx='92' cy='52' r='4'/><text transform='matrix(1 0 0 1 2 58)' font-size='12'>W</text></g>"
                + "<g id='LABEL'><polyline points='10,15 50,15 50,25'/></g></svg>"), 1f);
            // Group-wide line width and draw colour. Elements without their own fill take the draw
            // colour, as the red polygon and outlines show, while the rect keeps its blue fill
            // attribute.
            svg.Groups[0].LineWidth = 2;
            svg.Groups[0].DrawColor = Color.Red;
            var label = svg.Groups[1].Elements[0];
            label.AllowsTextOverride = true;
            label.TextOverride = "7";
            svg.TextOverrideFamily = FontFamily.GenericSansSerif;
            var raised = new List<RectangleF>();
            // Each of the three override events adds a rectangle. The first must be the polyline's
            // bounds, (10,15) to (50,25), and three must be raised in total.
            svg.onBeforeDrawTextOverride += (grp, g, b) => raised.Add(b);
            svg.onBeforeDrawTextOverrideText += (grp, g, box, text, e) => raised.Add(box);
            svg.onDrawTextOverride += (grp, g, b) => raised.Add(b);

            using (Bitmap bmp = Common.svgops.Render.ToBitmap(svg, 1f))
            {
                Near(Color.Red, bmp.GetPixel(70, 10));   // line
                Near(Color.Red, bmp.GetPixel(20, 40));   // polygon, filled with the draw colour
                Near(Color.Blue, bmp.GetPixel(50, 40));  // rect fill from its attribute
                Near(Color.Red, bmp.GetPixel(67, 40));   // ellipse outline
                Near(Color.Black, bmp.GetPixel(75, 40)); // ellipse without fill
                Near(Color.Red, bmp.GetPixel(88, 52));   // circle outline
                // The W sits at (2,58) in the draw colour, so reddish pixels are counted in x 0-9,
                // y 42-59.
                Assert.True(Count(bmp, new Rectangle(0, 42, 10, 18), c => c.R > 100) > 5);  // text
                Near(Color.FromArgb(255, 185, 50), bmp.GetPixel(15, 17)); // label box, not the polyline
            }
            Assert.Equal(new[] { new RectangleF(10, 15, 40, 10) }, raised.GetRange(0, 1));
            Assert.Equal(3, raised.Count);

            // At scale 2 every coordinate doubles: the rect's (50,40) maps to (100,80) and the
            // polygon's (20,40) maps to (40,80).
            using (Bitmap big = Canvas(200, 120, g => Common.svgops.Render.ToGraphics(svg, g, 2f)))
            {
                Near(Color.Blue, big.GetPixel(100, 80));
                Near(Color.Red, big.GetPixel(40, 80));
            }
        }

        [Fact]
        public void VectorGraphicRendersAppendsHidesAndSerializes()
        {
            var view = new RectangleF(0, 0, 100, 100);
            // Group A holds a red rect, a yellow rect with a rotation matrix, a white polyline,
            // text, and a nested TRACK group with a green line. Appending adds group B with a blue
            // circle outlined in white.
            var vg = new Common.VectorUI.VectorGraphic(Doc("<svg width='100px' height='100px'><g id='A'>"
                + "<rect x='10' y='10' width='30' height='30' fill='#FF0000'/>"
                + "<rect x='60' y='55' width='30' height='10' fill='#FFFF00' transform='matrix(0 1 -1 0 0 0)'/>"
                + "<polyline points='5,88 45,88 45,98' stroke='#FFFFFF' stroke-width='2'/><text transform='matrix(1 0 0 1 5 70)' font-size='12'>W</text>"
                + "<g id='TRACK'><line x1='0' y1='80' x2='100' y2='80' stroke='#00FF00' stroke-width='4'/></g></g></svg>"), 1f);
            vg.Append(new Common.VectorUI.VectorGraphic(Doc("<svg width='100px' height='100px'><g id='B'>"
                + "<circle cx='70' cy='30' r='15' fill='#0000FF' stroke='#FFFFFF' stroke-width='2'/></g></svg>"), 1f));
            Func<Common.VectorUI.VectorGraphic, Bitmap> draw = v => Canvas(100, 100, g => Common.VectorUI.Render.ToGraphics(v, g, 1f, view));

            Bitmap copy;
            using (var ms = new MemoryStream())
            {
                // The serialised and read-back graphic must render the same picture, checked below
                // at every third pixel in both directions.
                new BinaryFormatter().Serialize(ms, vg);
                ms.Position = 0;
                copy = draw((Common.VectorUI.VectorGraphic)new BinaryFormatter().Deserialize(ms));
            }
            using (copy)
            using (Bitmap all = draw(vg))
            {
                Near(Color.Red, all.GetPixel(25, 25));
                Near(Color.Lime, all.GetPixel(50, 80));
                Near(Color.Blue, all.GetPixel(70, 30));
                // x 55 is the circle's left edge (70 - 15), where its white stroke lies.
                Near(Color.White, all.GetPixel(55, 30));
                Near(Color.Black, all.GetPixel(50, 60));
                Near(Color.White, all.GetPixel(25, 88));  // polyline in its stroke
                // Rotated 90 degrees about its centre (75,60), the 30x10 bar stands 10 wide and 30
                // tall, from y 45 to 75, so it covers (75,48).
                Near(Color.Yellow, copy.GetPixel(75, 48)); // rect turned on end by its matrix
                Assert.True(Count(copy, new Rectangle(0, 50, 25, 25), c => c.R > 100) > 5); // text
                for (int x = 0; x < 100; x += 3)
                    for (int y = 0; y < 100; y += 3)
                        Assert.Equal(all.GetPixel(x, y), copy.GetPixel(x, y));
            }
            // Hiding a group by ID and clearing Visible through the indexer both stop it drawing:
            // the green track and blue circle turn black, while the red rect stays.
            vg.Hide("TRACK");
            vg["B"].Visible = false;
            using (Bitmap some = draw(vg))
            {
                Near(Color.Red, some.GetPixel(25, 25));
                Near(Color.Black, some.GetPixel(50, 80));
                Near(Color.Black, some.GetPixel(70, 30));
            }
            // With a view starting at x 50, pixel (25,25) no longer shows the red rect.
            using (Bitmap outside = Canvas(100, 100, g => Common.VectorUI.Render.ToGraphics(vg, g, 1f, new RectangleF(50, 0, 50, 50))))
            {
                Near(Color.Black, outside.GetPixel(25, 25));
            }
        }

        [Fact]
        public void SvgGraphicSkipsCommentsAndReadsCommaMatricesAndPlainText()
        {
            // No width or height on the root; comments beside the groups and the elements.
            var svg = new Common.svgops.SVGraphic(Doc("<svg><!-- layer --><g id='A' transform='matrix(1, 0, 0, 1, 10, 0)'><!-- A -->"
                + "<line x1='0' y1='5' x2='20' y2='5'/><text x='2' y='58'>W</text></g></svg>"), 2f);
            var g = svg.Groups[0];
            // Scale 2 after the group's shift of 10: the line start (0,5) becomes ((0+10)*2, 5*2)
            // = (20,10).
            Assert.Equal(new PointF(20, 10), ((Common.svgops.Elements.Line)g.Elements[0]).A);
            var text = (Common.svgops.Elements.Text)g.Elements[1];
            // The text location (2,58) is expected scaled to (4,116).
            Assert.Equal(new PointF(4, 116), text.Location);
            Assert.Equal(24f, text.Size); // 12 without a font-size, as VectorUI reads it
        }

        [Fact]
        public void VectorGraphicCleansIdsSkipsCommentsAndReadsCommaMatricesAndPlainText()
        {
            var vg = new Common.VectorUI.VectorGraphic(Doc("<svg><g id='TRACK_x5F_12_x5F_3'><!-- a track --><line x1='0' y1='0' x2='9' y2='0'/></g>"
                + "<g id='OCCUPIED_x5F_RIGHT_x5F_1_'><text x='5' y='70' font-size='12'>W</text>"
                + "<rect x='1' y='2' width='3' height='4' transform='matrix(0, 1, -1, 0, 0, 0)'/></g><g id='B'/></svg>"), 1f);
            // The test expects the group ids shortened to TRACK_12, OCCUPIED_RIGHT and B, with
            // comments skipped.
            Assert.Equal("TRACK_12 OCCUPIED_RIGHT B", string.Join(" ", vg.Groups.ConvertAll(g => g.ID)));
            Assert.Equal(new PointF(5, 70), ((Common.VectorUI.Elements.Text)vg.Groups[1].Elements[0]).Location);
            // Comma-separated matrix values are read: b, the second value, is 1.
            Assert.Equal(1f, ((Common.VectorUI.Elements.Rect)vg.Groups[1].Elements[1]).Matrix.b);

            Common.VectorUI.VectorGraphic copy;
            using (var ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, vg);
                ms.Position = 0;
                copy = (Common.VectorUI.VectorGraphic)new BinaryFormatter().Deserialize(ms);
            }
            // Append also works on the deserialised copy and adds a fourth group whose id comes
            // out as ROUTE.
            copy.Append(Doc("<svg width='10px' height='10px'><g id='ROUTE_x5F_2'/></svg>"), 1f);
            Assert.Equal("ROUTE", copy.Groups[3].ID);

            // Builds empty groups by id, applies SinkButtons and then RaiseBaseStatic, and returns
            // the resulting order.
            Func<string, string> order = ids =>
            {
                var v = new Common.VectorUI.VectorGraphic();
                foreach (string id in ids.Split(' '))
                    v.Groups.Add(new Common.VectorUI.Elements.Group(id));
                v.SinkButtons();
                v.RaiseBaseStatic();
                return string.Join(" ", v.Groups.ConvertAll(g => g.ID));
            };
            // BUTTON groups move to the end in their order; BASE and the STATIC groups move to the
            // front, with the STATIC ones expected in reverse.
            Assert.Equal("X BUTTON1 BUTTON2", order("BUTTON1 BUTTON2 X"));
            Assert.Equal("BASE STATIC2 STATIC1 X", order("X BASE STATIC1 STATIC2"));
        }

        [Fact]
        public void VectorGraphicTurnsRectsBothWaysAndBoundsSubgroups()
        {
            // Group A holds subgroup S with two rotated bars, T with text, and an empty E.
            var vg = new Common.VectorUI.VectorGraphic(Doc("<svg width='100px' height='100px'><g id='A'><g id='S'>"
                + "<rect x='20' y='15' width='60' height='10' fill='#FF0000' transform='matrix(0.866 0.5 -0.5 0.866 0 0)'/>"
                + "<rect x='20' y='70' width='60' height='10' fill='#FFFF00' transform='matrix(0.866 -0.5 0.5 0.866 0 0)'/></g>"
                + "<g id='T'><text x='5' y='90'>W</text></g><g id='E'/></g></svg>"), 1f);
            // A's bounds are expected to be the union of the two bars as unrotated rects, (20,15)
            // to (80,80), with the text at y 90 not included.
            Assert.Equal(new RectangleF(20, 15, 60, 65), vg["A"].Bounds);

            // Turned clockwise by 30 degrees about its centre (50, 20), the red bar's right end goes down;
            // the yellow bar, turned the other way about (50, 75), goes up.
            using (Bitmap bmp = Canvas(100, 100, g => Common.VectorUI.Render.ToGraphics(vg, g, 1f, new RectangleF(0, 0, 100, 100))))
            {
                // cos 30 = 0.866. At x 72, 22 px right of the centre, the red bar drops by about
                // 22 * tan 30, roughly 12.7, to y 32.7, while the yellow bar rises to about y
                // 62.3.
                Near(Color.Red, bmp.GetPixel(72, 32));
                Near(Color.Black, bmp.GetPixel(72, 8));
                Near(Color.Yellow, bmp.GetPixel(72, 63));
                Near(Color.Black, bmp.GetPixel(72, 87));
            }
            // A turned rect keeps the transform the caller set, as SevenSeg's translation.
            using (Bitmap bmp = Canvas(100, 100, g => { g.TranslateTransform(10, 0); Common.VectorUI.Render.ToGraphics(vg, g, 1f, new RectangleF(0, 0, 100, 100)); }))
            {
                // With the graphics already shifted 10 right, the red sample moves from x 72 to x
                // 82.
                Near(Color.Red, bmp.GetPixel(82, 32));
            }
        }

        [Fact]
        public void SevenSegLightsOnlyTheDigitsSegments()
        {
            string[] names = { "A", "B", "C", "D", "E", "F", "G" };
            int[][] boxes = { new[] { 5, 0, 20, 4 }, new[] { 25, 4, 4, 20 }, new[] { 25, 28, 4, 20 }, new[] { 5, 48, 20, 4 },
                new[] { 1, 28, 4, 20 }, new[] { 1, 4, 4, 20 }, new[] { 5, 24, 20, 4 } };
            // A 30x60 grey BASE, a white DP dot, and seven segments A to G without fills, which
            // are expected to take the render colour.
            string art = "<svg width='30px' height='60px'><g id='BASE'><rect x='0' y='0' width='30' height='60' fill='#333333'/></g>"
                + "<g id='SEGMENT_DP'><rect x='27' y='54' width='3' height='3' fill='#FFFFFF'/></g>";
            for (int i = 0; i < 7; i++)
                art += string.Format("<g id='SEGMENT_{0}'><rect x='{1}' y='{2}' width='{3}' height='{4}'/></g>", names[i], boxes[i][0], boxes[i][1], boxes[i][2], boxes[i][3]);
            var seg = new SevenSeg(art + "</svg>", PointF.Empty);
            foreach (var digit in new[] { "1", "4" })
            {
                using (Bitmap bmp = Canvas(60, 80, g => seg.Render(g, digit, new PointF(10, 10), 1f, Color.Lime)))
                {
                    string lit = "";
                    for (int i = 0; i < 7; i++)
                        if (bmp.GetPixel(10 + boxes[i][0] + boxes[i][2] / 2, 10 + boxes[i][1] + boxes[i][3] / 2) == Color.FromArgb(255, 0, 255, 0)) lit += names[i];
                    // 1 lights B and C; 4 lights B, C, F and G.
                    Assert.Equal(digit == "1" ? "BC" : "BCFG", lit);
                    // (38,65) falls inside the DP dot at (37-40, 64-67) and inside BASE's area,
                    // yet must stay black, so neither group is drawn.
                    Near(Color.Black, bmp.GetPixel(38, 65)); // neither BASE nor DP
                }
            }
        }

        [Fact]
        public void SevenByFiveDisplayDrawsTableDots()
        {
            // 'T' is ***** then ..*.. six times; at scale 2 dot (i, j) is a 4x4 square at 4 + 6i, 4 + 6j.
            using (Bitmap bmp = Canvas(40, 50, g => SevenByFiveDisplay.Render('T', g, PointF.Empty, 2f, Color.Yellow)))
            {
                for (int i = 0; i < 5; i++)
                    for (int j = 0; j < 7; j++)
                    {
                        bool on = j == 0 || i == 2;
                        // Samples each dot's centre, 2 pixels into its 4x4 square: 4 + 6i + 2 = 6
                        // + 6i.
                        Color c = bmp.GetPixel(6 + 6 * i, 6 + 6 * j);
                        Assert.True(on ? c == Color.FromArgb(255, 255, 255, 0) : c == Color.FromArgb(255, 0, 0, 0), i + "," + j + " " + c);
                    }
            }
            using (Bitmap bmp = Canvas(40, 50, g => SevenByFiveDisplay.Render('8', g, PointF.Empty, 2f, Color.Yellow)))
            {
                // For '8', dot (0,1), centred at (6,12), is lit.
                Assert.Equal(Color.FromArgb(255, 255, 255, 0), bmp.GetPixel(6, 12));
            }
        }

        [Fact]
        public void TimetableSheetDrawsRulerAndTrainsAtTheirMinutes()
        {
            DateTime day = new DateTime(2020, 1, 1);
            // The items are out of time order, and the 09:00 one lies outside the first window.
            var sheet = new TimetableSheet(new List<TimetableSheetItem> {
                new TimetableSheetItem(day.AddHours(8).AddMinutes(20), "RE 7"),
                new TimetableSheetItem(day.AddHours(8).AddMinutes(5), "IC 101"),
                new TimetableSheetItem(day.AddHours(9), "late") });
            Func<Color, bool> dark = c => c.R < 128;
            using (Bitmap bmp = Canvas(300, 600, g => sheet.DrawToGraphics(g, new RectangleF(0, 0, 300, 600), day.AddHours(8), day.AddHours(8).AddMinutes(30))))
            {
                // 20 px per minute; the minute column sits in the middle, names to its left, just above their row's middle.
                Assert.True(dark(bmp.GetPixel(0, 300)) && dark(bmp.GetPixel(299, 300)));
                // Exactly 12 dark pixels in x 144-155 at y 200, the 10-minute mark, in the middle
                // of the 300-wide sheet.
                Assert.Equal(12, Count(bmp, new Rectangle(144, 200, 12, 1), dark));
                // 08:05 is at y 5 * 20 = 100 and 08:20 at 400. Each count window starts 10 px
                // above its row.
                Assert.True(Count(bmp, new Rectangle(3, 90, 130, 18), dark) > 20);  // 08:05
                Assert.True(Count(bmp, new Rectangle(3, 390, 130, 18), dark) > 20); // 08:20
                Assert.Equal(0, Count(bmp, new Rectangle(3, 230, 130, 18), dark));  // 08:12: nothing
                // 09:00 would be at y 60 * 20 = 1200, past the end, so nothing is drawn from y 500
                // down.
                Assert.Equal(0, Count(bmp, new Rectangle(3, 500, 130, 90), dark));  // 09:00 is out of range
            }
            // From 08:50 with bounds.Top = 100, 09:00 is row 10: y 300 to 320.
            using (Bitmap bmp = Canvas(300, 700, g => sheet.DrawToGraphics(g, new RectangleF(0, 100, 300, 600), day.AddHours(8).AddMinutes(50), day.AddHours(9).AddMinutes(20))))
            {
                // The sample starts 10 px above y 300, as for the first sheet.
                Assert.True(Count(bmp, new Rectangle(3, 290, 130, 18), dark) > 20);
            }
        }

        [Fact]
        public void ColorProgressBarFillsPercent()
        {
            // A 101x10 bar at 25%: x 10 is inside the fill, which is expected greenish, and x 60
            // is in the empty part, which is expected light grey.
            var bar = new ColorProgressBar(101, 10) { Percent = 25 };
            using (Bitmap bmp = bar.Image)
            {
                Color filled = bmp.GetPixel(10, 6), empty = bmp.GetPixel(60, 6);
                Assert.True(filled.G > 100 && filled.B < 40 && filled.R < 120, filled.ToString());
                Assert.True(empty.R == empty.G && empty.G == empty.B && empty.R > 150, empty.ToString());
            }
            // At 90% the fill at x 85 is expected mostly red, and the empty part at x 95 keeps R
            // equal to B and light.
            bar.Percent = 90;
            using (Bitmap bmp = bar.Image)
            {
                Color filled = bmp.GetPixel(85, 6), empty = bmp.GetPixel(95, 6);
                Assert.True(filled.R > 200 && filled.B < 40 && filled.G < 150, filled.ToString());
                Assert.True(empty.R == empty.B && empty.R > 150, empty.ToString());
            }
        }
    }
}
