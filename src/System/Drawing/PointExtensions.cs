/*
 * Small value helpers for Point and PointF: shifts along one axis, conversion between integer and
 * float forms, slope, midpoint, and component-wise addition and subtraction. Each method returns a
 * new value and leaves its inputs unchanged.
 */
namespace System.Drawing
{
    using System.Drawing;

    public static class PointExtensions
    {
        #region Point Shifts

        public static Point ShiftV(this Point p, int value)
        {
            return new Point(p.X, p.Y + value);
        }

        public static Point ShiftH(this Point p, int value)
        {
            return new Point(p.X + value, p.Y);
        }

        #endregion

        #region Point Conversion

        public static Point ToPoint(this PointF p)
        {
            // Casting to int truncates toward zero, so (2.7, -1.5) becomes (2, -1).
            return new Point((int)p.X, (int)p.Y);
        }

        public static PointF ToPointF(this Point p)
        {
            return new PointF(p.X, p.Y);
        } 

        #endregion

        #region Point Arithmetic

        public static float Slope(this Point p, Point pt)
        {
            return CalculateSlope(p.ToPointF(), pt.ToPointF());
        }

        public static float Slope(this PointF p, PointF pt)
        {
            return CalculateSlope(p, pt);
        }

        /// <summary>
        /// Points with equal X, including two identical points, give positive infinity instead of
        /// dividing by zero. For example, (0, 0) and (2, 4) give 2.
        /// </summary>
        private static float CalculateSlope(PointF A, PointF B)
        {
            if ((A.X - B.X) == 0)
            {
                return float.PositiveInfinity;
            }
            else
            {
                return (A.Y - B.Y) / (A.X - B.X);
            }
        }

        public static PointF Midpoint(this PointF p, PointF pt)
        {
            return new PointF(){X = p.X - (p.X - pt.X)/2, Y = p.Y - (p.Y - pt.Y)/2};
        }

        public static Point Midpoint(this Point p, Point pt)
        {
            // Computed in float and then truncated, so (0, 0) and (3, 5) give (1.5, 2.5), which
            // becomes (1, 2).
            return new PointF() { X = p.X - (p.X - pt.X) / 2f, Y = p.Y - (p.Y - pt.Y) / 2f }.ToPoint();
        }

        public static Point Subtract(this Point p, Point pt)
        {
            return new Point(p.X - pt.X, p.Y - pt.Y);
        }

        public static Point Add(this Point p, Point pt)
        {
            return new Point(p.X + pt.X, p.Y + pt.Y);
        }

        public static PointF Subtract(this PointF p, PointF pt)
        {
            return new PointF(p.X - pt.X, p.Y - pt.Y);
        }

        public static PointF Add(this PointF p, PointF pt)
        {
            return new PointF(p.X + pt.X, p.Y + pt.Y);
        } 
        #endregion
    }
}
