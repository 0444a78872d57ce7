/*
 * Turns SVG-style attribute strings and XML nodes into drawing values: point lists, colours,
 * translations from matrix transforms, rectangles, ellipses and shortened element IDs. Numbers are
 * parsed with the invariant culture, so a dot is the decimal separator whatever the machine's
 * locale. Malformed input is not caught here; a bad number or missing attribute reaches the caller
 * as an exception.
 */
using System;
using System.Collections.Generic;

using System.Drawing;

using System.Xml;

namespace Common.VectorUI
{
    public class Parse
    {
        private static readonly string[] POINT_DELIM = new string[] { " " };
        private static readonly string[] COMMA_DELIM = new string[] { "," };

        /// <summary>
        /// Trims, splits on spaces dropping empty entries, and parses each "x,y" token through
        /// Point. Example: "10,20 30,40" with scale 2 and offset (1,1) gives (21,41) and (61,81);
        /// an empty string gives an empty list.
        /// </summary>
        internal static List<PointF> Points(string rawData, float scaleFactor, PointF offset)
        {
            rawData = rawData.Trim();
            string[] pointList = rawData.Split(POINT_DELIM, StringSplitOptions.RemoveEmptyEntries);
            List<PointF> points = new List<PointF>();
            for (int i = 0; i < pointList.Length; i++)
            {
                points.Add(Point(pointList[i], scaleFactor, offset));

            }
            return points;
        }

        /// <summary>
        /// Each token needs at least two comma-separated numbers; any further parts are ignored.
        /// </summary>
        internal static PointF Point(string rawData, float scaleFactor, PointF offset)
        {
            string[] p = rawData.Split(COMMA_DELIM, StringSplitOptions.RemoveEmptyEntries);
            return new PointF(
                 Convert.ToSingle(p[0], System.Globalization.CultureInfo.InvariantCulture) * scaleFactor + offset.X,
                 Convert.ToSingle(p[1], System.Globalization.CultureInfo.InvariantCulture) * scaleFactor + offset.Y);
        }

        /// <summary>
        /// Treats "none" as Transparent; any other value loses its first character and the rest is
        /// read as a hexadecimal number.
        /// </summary>
        internal static Color Color(string p)
        {
            if (p == "none")
            {
                return System.Drawing.Color.Transparent;
            }
            // The inner FromArgb reads the number as ARGB and the outer one forces alpha to 255,
            // so "#FF0000" becomes opaque red.
            return System.Drawing.Color.FromArgb(255, System.Drawing.Color.FromArgb(Convert.ToInt32(p.Substring(1), 16)));
        }

        internal static PointF Matrix(string p, float scaleFactor, PointF offset)
        {
            // Strips the seven-character "matrix(" prefix and the closing bracket, then splits on
            // single spaces, so values must be separated by exactly one space; only the fifth and
            // sixth numbers, the translation, are scaled and offset.
            p = p.Substring(7, p.Length - 8);
            string[] raw = p.Split(POINT_DELIM, StringSplitOptions.None);
            return new PointF(
                Convert.ToSingle(raw[4], System.Globalization.CultureInfo.InvariantCulture) * scaleFactor + offset.X,
                Convert.ToSingle(raw[5], System.Globalization.CultureInfo.InvariantCulture) * scaleFactor + offset.Y);
        }

        internal static string CleanID(string p)
        {
            // Every "_x5F_" sequence becomes an underscore; this stays the result unless a rule
            // below replaces it.
            string result = p.Replace("_x5F_", "_");
            // Keeps the text up to the second underscore.
            if (p.StartsWith("TRACK"))
            {
                result = p.Replace("_x5F_", "_");

                int uc = 0;
                for (int i = 0; i < result.Length; i++)
                {
                    if (result[i] == '_')
                    {
                        uc++;
                    }
                    if (uc == 2)
                    {
                        result = result.Substring(0, i);
                        break;
                    }
                }
            }
            // SIGNAL IDs are cut the same way.
            if (p.StartsWith("SIGNAL"))
            {
                result = p.Replace("_x5F_", "_");

                int uc = 0;
                for (int i = 0; i < result.Length; i++)
                {
                    if (result[i] == '_')
                    {
                        uc++;
                    }
                    if (uc == 2)
                    {
                        result = result.Substring(0, i);
                        break;
                    }
                }
            }

            // p itself is replaced so that prefixes containing underscores match escaped IDs too.
            // Example: "ROUTE_LEFT_3" is set to "ROUTE" and then to "ROUTE_LEFT".
            p = p.Replace("_x5F_", "_");
            // Each prefix that p starts with replaces the result, so a longer prefix listed later wins.
            result = Clean(p, "OCCUPIED", result);

            result = Clean(p, "OCCUPIED_RIGHT", result);
            result = Clean(p, "OCCUPIED_LEFT", result);
            result = Clean(p, "ROUTE", result);
            result = Clean(p, "ROUTE_LEFT", result);
            result = Clean(p, "ROUTE_RIGHT", result);
            result = Clean(p, "DEFAULT", result);
            result = Clean(p, "SHUNT", result);
            result = Clean(p, "CLEAR", result);
            result = Clean(p, "STOP", result);

            result = Clean(p, "STATIC", result);
            result = Clean(p, "ELEMENTS", result);
            result = Clean(p, "DESCRIPTORS", result);

            return result;
        }

        private static string Clean(string p, string value, string result)
        {
            if (p.StartsWith(value))
            {
                result = value;
            }
            return result;
        }

        /// <summary>
        /// Drops the last two characters, a unit suffix such as "px", and rounds with Math.Round's
        /// default to-even rule: "14.6px" gives 15 and "12.5px" gives 12.
        /// </summary>
        internal static int ToPixelSize(string p)
        {
            double val = Convert.ToDouble(p.Substring(0, p.Length - 2), System.Globalization.CultureInfo.InvariantCulture);
            return (int)System.Math.Round(val, 0);
        }

        /// <summary>
        /// child must be an XmlElement. A missing x or y stays 0 without the offset and a missing
        /// width or height stays 1 unscaled; width and height are scaled but never offset, being
        /// lengths.
        /// </summary>
        internal static RectangleF Rect(XmlNode child, float scaleFactor, PointF offset)
        {
            XmlElement childElement = child as XmlElement;

            float x = 0f;
            float y = 0f;
            float w = 1f;
            float h = 1f;

            if (childElement.HasAttribute("x"))
            {
                x = Convert.ToSingle(child.Attributes["x"].Value, System.Globalization.CultureInfo.InvariantCulture) * scaleFactor + offset.X;
            }
            if (childElement.HasAttribute("y"))
            {
                y = Convert.ToSingle(child.Attributes["y"].Value, System.Globalization.CultureInfo.InvariantCulture) * scaleFactor + offset.Y;
            }
            if (childElement.HasAttribute("width"))
            {
                w = Convert.ToSingle(child.Attributes["width"].Value, System.Globalization.CultureInfo.InvariantCulture) * scaleFactor;
            }
            if (childElement.HasAttribute("height"))
            {
                h = Convert.ToSingle(child.Attributes["height"].Value, System.Globalization.CultureInfo.InvariantCulture) * scaleFactor;
            }

            return new RectangleF( x, y, w, h);
        }

        /// <summary>
        /// Converts centre and radii into the top-left and size the Ellipse shape stores, scaled
        /// but not offset: cx 50, cy 40, rx 10, ry 5 at scale 1 give location (40,35) and size
        /// (20,10). All four attributes are required.
        /// </summary>
        internal static void Ellipse(XmlNode child, float scaleFactor, out SizeF sz, out PointF pt)
        {
            float cx = Convert.ToSingle(child.Attributes["cx"].Value, System.Globalization.CultureInfo.InvariantCulture) * scaleFactor;
            float cy = Convert.ToSingle(child.Attributes["cy"].Value, System.Globalization.CultureInfo.InvariantCulture) * scaleFactor;
            float rx = Convert.ToSingle(child.Attributes["rx"].Value, System.Globalization.CultureInfo.InvariantCulture) * scaleFactor;
            float ry = Convert.ToSingle(child.Attributes["ry"].Value, System.Globalization.CultureInfo.InvariantCulture) * scaleFactor;

            sz = new SizeF(rx * 2, ry * 2);
            pt = new PointF(cx - rx, cy - ry);
        }

        /// <summary>
        /// Same conversion with one radius for both axes.
        /// </summary>
        internal static void Circle(XmlNode child, float scaleFactor, out SizeF sz, out PointF pt)
        {
            float cx = Convert.ToSingle(child.Attributes["cx"].Value, System.Globalization.CultureInfo.InvariantCulture) * scaleFactor;
            float cy = Convert.ToSingle(child.Attributes["cy"].Value, System.Globalization.CultureInfo.InvariantCulture) * scaleFactor;
            float r = Convert.ToSingle(child.Attributes["r"].Value, System.Globalization.CultureInfo.InvariantCulture) * scaleFactor;

            sz = new SizeF(r * 2, r * 2);
            pt = new PointF(cx - r, cy - r);
        }
    }
}
