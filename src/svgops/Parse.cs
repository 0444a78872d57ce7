/*
 * Turns SVG attribute strings and XML nodes into System.Drawing values, reading every number with
 * the invariant culture and multiplying coordinates by a caller-supplied scale factor. Circles and
 * ellipses are converted from center and radius to a top-left location and a size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace Common.svgops
{
 public class Parse
 {
  private static string[] POINT_DELIM = new string[] { " " };
  private static string[] COMMA_DELIM = new string[] { "," };


  #region Element-Types
  /// <summary>
  /// Example: " 1,2  3,4 " trims and splits into "1,2" and "3,4", giving (1,2) and (3,4) times
  /// scaleFactor; runs of spaces yield no empty entries.
  /// </summary>
  internal static List<PointF> Points(string rawData, float scaleFactor)
  {
   rawData = rawData.Trim();
   string[] rawPoints = rawData.Split(POINT_DELIM, StringSplitOptions.RemoveEmptyEntries);

   List<PointF> ret = new List<PointF>();
   for (int i = 0; i < rawPoints.Length; i++)
   {
    ret.Add(Point(rawPoints[i], scaleFactor));
   }
   return ret;
  }
  #endregion
  #region Least-Types

  internal static PointF Point(string rawData, float scaleFactor)
  {
   // Needs at least two comma-separated parts; any beyond the second are ignored.
   string[] pts = rawData.Split(COMMA_DELIM, StringSplitOptions.RemoveEmptyEntries);
   return new PointF(Convert.ToSingle(pts[0], CultureInfo.InvariantCulture) * scaleFactor,
    Convert.ToSingle(pts[1], CultureInfo.InvariantCulture) * scaleFactor);
  }

  internal static System.Drawing.Color Color(string p)
  {
   // The SVG keyword none maps to a fully transparent colour.
   if (p == "none")
   {
    return System.Drawing.Color.Transparent;
   }
   // Drops the first character and reads the rest as hexadecimal RGB, with alpha forced to 255.
   return System.Drawing.Color.FromArgb(255, System.Drawing.Color.FromArgb(Convert.ToInt32(p.Substring(1), 16)));
  }

  internal static PointF Matrix(string p, float scaleFactor)
  {
   // Strips the leading "matrix(" (7 characters) and the closing parenthesis, then takes the fifth
   // and sixth values, the translation terms: "matrix(1 0 0 1 10 20)" yields (10, 20) times
   // scaleFactor. Values must be separated by single spaces, since empty entries are kept.
   p = p.Substring(7, p.Length - 8);
   string[] pts = p.Split(POINT_DELIM, StringSplitOptions.None);
   return new PointF(Convert.ToSingle(pts[4], CultureInfo.InvariantCulture) * scaleFactor,
    Convert.ToSingle(pts[5], CultureInfo.InvariantCulture) * scaleFactor);
  }

  internal static string CleanID(string p)
  {
   // Replaces the escaped sequence "_x5F_" with a plain underscore.
   return p.Replace("_x5F_", "_");
  }

  internal static int ToPixelSize(string p)
  {
   // Drops the last two characters as a unit suffix and truncates toward zero, so "12.7px" gives
   // 12.
   return (int)(Convert.ToSingle(p.Substring(0, p.Length - 2), CultureInfo.InvariantCulture));
  }
  #endregion

  internal static RectangleF Rect(System.Xml.XmlNode child, float scaleFactor)
  {
   float x = Convert.ToSingle(child.Attributes["x"].Value, CultureInfo.InvariantCulture) * scaleFactor;
   float y = Convert.ToSingle(child.Attributes["y"].Value, CultureInfo.InvariantCulture) * scaleFactor;
   float width = Convert.ToSingle(child.Attributes["width"].Value, CultureInfo.InvariantCulture) * scaleFactor;
   float height = Convert.ToSingle(child.Attributes["height"].Value, CultureInfo.InvariantCulture) * scaleFactor;
   return new RectangleF(x, y, width, height);
  }

  internal static RectangleF ComputeTextBounds(Elements.Polyline polyline)
  {
   // The polyline's bounding box serves as the area for a text-override label.
   return Helpers.BoundingBox.Bounds(polyline.Points.ToArray());
  }

  internal static void Ellipse(System.Xml.XmlNode child, float scaleFactor, out SizeF sz, out PointF pt)
  {
   float cx = Convert.ToSingle(child.Attributes["cx"].Value, CultureInfo.InvariantCulture) * scaleFactor;
   float cy = Convert.ToSingle(child.Attributes["cy"].Value, CultureInfo.InvariantCulture) * scaleFactor;
   float rx = Convert.ToSingle(child.Attributes["rx"].Value, CultureInfo.InvariantCulture) * scaleFactor;
   float ry = Convert.ToSingle(child.Attributes["ry"].Value, CultureInfo.InvariantCulture) * scaleFactor;
   // Example: cx 10, cy 20, rx 3, ry 4 at factor 1 give a size of 6 by 8 and a top-left of (7,
   // 16).
   sz = new SizeF(rx * 2, ry * 2);
   pt = new PointF(cx - rx, cy - ry);
  }

  internal static void Circle(System.Xml.XmlNode child, float scaleFactor, out SizeF sz, out PointF pt)
  {
   float cx = Convert.ToSingle(child.Attributes["cx"].Value, CultureInfo.InvariantCulture) * scaleFactor;
   float cy = Convert.ToSingle(child.Attributes["cy"].Value, CultureInfo.InvariantCulture) * scaleFactor;
   float r = Convert.ToSingle(child.Attributes["r"].Value, CultureInfo.InvariantCulture) * scaleFactor;

   sz = new SizeF(r * 2, r * 2);
   pt = new PointF(cx - r, cy - r);
  }
 }
}
