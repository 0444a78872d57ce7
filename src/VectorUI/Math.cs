/*
 * Converts between stored shape coordinates and canvas coordinates: shift by ZoomPoint, multiply
 * by scale, then move by half the canvas so the zoom point lands at the centre.
 */
using System;
using System.Drawing;

namespace Common.VectorUI
{
    public class Math
    {
        /// <summary>
        /// Example: p (10,20), ZoomPoint (-10,-20), scale 2 and half canvas (400,300) give
        /// (400,300), the canvas centre.
        /// </summary>
        internal static PointF Scale(VectorGraphic g, PointF p, float scale)
        {
            float x = (p.X + g.ZoomPoint.X) * scale + g.CanvasHalfWidth;
            float y = (p.Y + g.ZoomPoint.Y) * scale + g.CanvasHalfHeight;
            return new PointF(x, y);
        }

        /// <summary>
        /// Yields the same top-left as the point version; width and height are only scaled.
        /// </summary>
        public static RectangleF Scale(VectorGraphic g, RectangleF p, float scale)
        {
            float x0 = p.Left * scale;
            float y0 = p.Top * scale;

            float x2 = g.ZoomPoint.X * scale; float y2 = g.ZoomPoint.Y * scale;
            
            float x = x0 + x2 + g.CanvasHalfWidth;
            float y = y0 + y2 + g.CanvasHalfHeight;

            float w = p.Right * scale - x0;
            float h = p.Bottom * scale - y0;

            return new RectangleF(x, y, w, h);
        }

        /// <summary>
        /// Undoes the point Scale; a scale of zero gives infinite or NaN values through float
        /// division.
        /// </summary>
        public static PointF InverseScale(VectorGraphic g, PointF p, float scale)
        {
            float x = ((p.X - g.CanvasHalfWidth) / scale) - g.ZoomPoint.X;
            float y = ((p.Y - g.CanvasHalfHeight) / scale) - g.ZoomPoint.Y;
            return new PointF(x, y);
        }

        internal static SizeF Scale(SizeF toScale, float scale)
        {
            return new SizeF(toScale.Width * scale, toScale.Height * scale);
        }

        public static RectangleF InverseScale(VectorGraphic Graphic, RectangleF rect, float scale)
        {
            PointF tl = InverseScale(Graphic, new PointF(rect.Left, rect.Top), scale);
            PointF br = InverseScale(Graphic, new PointF(rect.Right, rect.Bottom), scale);
            return RectangleF.FromLTRB(tl.X, tl.Y, br.X, br.Y);
        }
    }
}
