/*
 * Converts between drawing coordinates and canvas pixels: a point is offset by the graphic's zoom
 * point, multiplied by the scale, then shifted to the canvas center, and the inverse undoes these
 * steps in reverse order.
 */
using System;

namespace Common.svgops
{
 public class Math
 {
  internal static System.Drawing.PointF Scale(SVGraphic g, System.Drawing.PointF p, float scale)
  {
   // Example: p.X 10, zoom X -5, scale 2 and half width 100 give (10 - 5) * 2 + 100 = 110.
   float x = (p.X + g.ZoomPoint.X) * scale + g.CanvasHalfWidth;
   float y = (p.Y + g.ZoomPoint.Y) * scale + g.CanvasHalfHeight;
   return new System.Drawing.PointF(x, y);
  }

  public static System.Drawing.PointF InverseScale(SVGraphic g, System.Drawing.PointF p, float scale)
  {
   // With the same values, 110 maps back to (110 - 100) / 2 + 5 = 10.
   float x = ((p.X) - g.CanvasHalfWidth) / scale - g.ZoomPoint.X;
   float y = ((p.Y) - g.CanvasHalfHeight) / scale - g.ZoomPoint.Y;
   return new System.Drawing.PointF(x, y);
  }

  internal static System.Drawing.RectangleF Scale(SVGraphic g, System.Drawing.RectangleF p, float scale)
  {
   float left = p.Left * scale;
   float top = p.Top * scale;
   float x = left + g.ZoomPoint.X * scale + g.CanvasHalfWidth;
   float y = top + g.ZoomPoint.Y * scale + g.CanvasHalfHeight;
   // Width and height come from scaling the right and bottom edges, matching the point transform
   // without the offset.
   float width = p.Right * scale - left;
   float height = p.Bottom * scale - top;
   return new System.Drawing.RectangleF(x, y, width, height);
  }

  public static System.Drawing.RectangleF InverseScale(SVGraphic g, System.Drawing.RectangleF r, float scale)
  {
   System.Drawing.PointF tl = InverseScale(g, r.Location, scale);
   System.Drawing.PointF br = InverseScale(g, new System.Drawing.PointF(r.Right, r.Bottom), scale);
   return new System.Drawing.RectangleF(tl.X, tl.Y, br.X - tl.X, br.Y - tl.Y);
  }

  internal static System.Drawing.SizeF Scale(System.Drawing.SizeF toScale, float scale)
  {
   return new System.Drawing.SizeF(toScale.Width * scale, toScale.Height * scale);
  }
 }
}
