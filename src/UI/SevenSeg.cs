/*
 * Draws one seven-segment digit from vector XML. The constructor parses the data into a
 * VectorGraphic and finds the groups BASE, SEGMENT_DP and SEGMENT_A to SEGMENT_G, hiding the base
 * and the decimal point. Render sets each segment's visibility from the logic table, optionally
 * recolours the segments first, and draws the graphic offset by the given location.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using System.Xml;
using Common.VectorUI;
using Common.VectorUI.Elements;

namespace Common.UI
{
    public class SevenSeg
    {
        /// <summary>
        /// Each list gives the segments in order A to G. For example, "1" lights only B and C. Keys
        /// are whole strings, so only these eleven single characters show anything.
        /// </summary>
        private Dictionary<string, List<bool>> logic = new Dictionary<string, List<bool>>
        {
            {"0" ,new List<bool>{true, true, true, true, true, true, false}},
            {"1" ,new List<bool>{false, true, true, false, false, false, false}},
            {"2" ,new List<bool>{true, true, false, true, true, false, true}},
            {"3" ,new List<bool>{true, true, true, true, false, false, true}},
            {"4" ,new List<bool>{false, true, true, false, false, true, true} },
            {"5" ,new List<bool>{true, false, true, true, false, true, true}},
            {"6" ,new List<bool>{true, false, true, true, true, true, true}},
            {"7" ,new List<bool>{true, true, true, false, false, false, false}},
            {"8" ,new List<bool>{true, true, true, true, true, true, true}},
            {"9" ,new List<bool>{true, true, true, true, false, true, true}},
            {"F" ,new List<bool>{true, false, false, false, true, true, true}},
            
        };

        private VectorGraphic Graphic = null;
        private VectorUI.Elements.Group Base = null;
        private VectorUI.Elements.Group DP = null;
        private Group[] segments = new Group[7];  
        
        public SevenSeg(string data, PointF digitLocation)
        {
            XmlDataDocument doc = new XmlDataDocument();
            XmlReaderSettings settings = new XmlReaderSettings();
            // A null XmlResolver stops the reader from fetching external resources, while
            // ProhibitDtd = false still lets documents that carry a DTD load.
            settings.XmlResolver = null;
            settings.ProhibitDtd = false;
            using (Stream stm = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(data)))
            {
                XmlReader rdr = XmlReader.Create(stm, settings);
                doc.Load(rdr);
            }
            
            Graphic = new VectorGraphic(digitLocation.X, digitLocation.Y);
            Graphic.Append(doc, 1f);
            // Find returns null when no group matches, so data without BASE or SEGMENT_DP makes
            // the constructor throw on the next line.
            Base = Graphic.Groups.Find(grp => grp.ID == "BASE");
            Base.Visible = false;
            DP = Graphic.Groups.Find(grp => grp.ID == "SEGMENT_DP");
            DP.Visible = false;
            for (int i = 0; i <= 6; i++)
            {
                // Adding i to 'A' gives the letters A to G: i = 0 names "SEGMENT_A" and i = 6
                // names "SEGMENT_G".
                string groupName = string.Format("SEGMENT_{0}", (char) (i + Convert.ToChar("A")));
                segments[i] = Graphic.Groups.Find(grp => grp.ID == groupName);
            }
        }

        public void Render(Graphics g, string value, PointF location, float scale)
        {
            Configure(value);
            Draw(g, location, scale);
        }

        /// <summary>
        /// The colour is written onto the segment groups and stays, so later calls to the overload
        /// without a colour reuse it.
        /// </summary>
        public void Render(Graphics g, string value, PointF location, float scale, Color color)
        {
            OverrideColor(color);
            Configure(value);
            Draw(g, location, scale);
        }

        private void OverrideColor(Color color)
        {
            for (int i = 0; i < 7; i++)
            {
                segments[i].FillColor = color;
            }
        }

        private void Draw(Graphics g, PointF location, float scale)
        {
            // Keeps only the translation of the current transform. With an offset of (10, 20) and
            // location (5, 5), drawing happens at (15, 25), any scaling or rotation is dropped in
            // favour of the scale argument, and the saved transform is restored afterwards.
            Matrix stashTx = g.Transform;
            g.Transform = new Matrix();

            g.TranslateTransform(location.X + stashTx.OffsetX, location.Y + stashTx.OffsetY);

            VectorUI.Render.ToGraphics(Graphic, g, scale, new RectangleF(-9999, -9999, 99999, 99999));

            g.Transform = stashTx;
        }

        private void Configure(string value)
        {
            
            // Any value not in the table, such as "f" or "12", turns all seven segments off.
            if (logic.ContainsKey(value))
            {
                for (int i = 0; i < 7; i++)
                {
                    segments[i].Visible = logic[value][i];
                }
            }
            else
            {
                foreach (var segment in segments)
                {
                    segment.Visible = false;
                }
            }
        }
        
    }
}
