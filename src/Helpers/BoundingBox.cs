/*
 * Gives the smallest axis-aligned rectangle that holds two rectangles or a set of points; the
 * two-point overload goes through the array overload.
 */
using System;
using System.Drawing;

namespace Common.Helpers
{
    public static class BoundingBox
    {
        /// <summary>
        /// RectangleF.Union takes the min and max of the edges, so an empty rectangle at the origin
        /// pulls the result out to (0,0).
        /// </summary>
        public static RectangleF Bounds(RectangleF a, RectangleF b)
        {
            return RectangleF.Union(a, b);
        }

        public static RectangleF Bounds(PointF a, PointF b)
        {
            return Bounds(new PointF[] { a, b });
        }

        public static RectangleF Bounds(PointF[] points)
        {
            // An empty array gives a zero-size rectangle at the origin, not an exception.
            if (points.Length == 0)
            {
                return RectangleF.Empty;
            }
            // Starting from the first point avoids sentinel values; a single point gives a
            // zero-width, zero-height rectangle at that point.
            float left = points[0].X, top = points[0].Y, right = points[0].X, bottom = points[0].Y;
            foreach (PointF p in points)
            {
                left = Math.Min(left, p.X);
                top = Math.Min(top, p.Y);
                right = Math.Max(right, p.X);
                bottom = Math.Max(bottom, p.Y);
            }
            return RectangleF.FromLTRB(left, top, right, bottom);
        }
    }
}
