/*
 * Adds drawing helpers to Graphics. Rounded rectangles are built as one closed path of four arcs
 * and four edges. Text can be placed relative to an anchor point by an Alignment, optionally over
 * a filled box or rotated about its drawn position, and a font size can be fitted so a label fills
 * a box. The text helpers share two steps: ComputeStringMetrics measures the string and its half
 * sizes, then ComputeAlignLocation turns the anchor and alignment into the top-left point passed
 * to DrawString.
 */
namespace System.Drawing
{
    using System;
    using System.Drawing.Drawing2D;
    using System.Runtime.CompilerServices;

    public static class GraphicsExtension
    {
        #region Enumerations

        /// <summary>
        /// Says where the text lies relative to the anchor point. For example, BottomRight puts the
        /// text below and to the right of the point, and Top centres it horizontally above the
        /// point. Default is placed as BottomRight.
        /// </summary>
        public enum Alignment
        {
            Default,
            Top,
            TopRight,
            Right,
            BottomRight,
            Bottom,
            BottomLeft,
            Left,
            TopLeft,
            Centered
        } 

        #endregion

        #region RoundedRectangle

        /// <summary>
        /// Each overload builds the path with CreateRoundRect and disposes it after one fill;
        /// integer arguments are widened to float.
        /// </summary>
        public static void FillRoundRectangle(this Graphics g, Brush brush, RectangleF rect, float radius)
        {
            using (GraphicsPath path = CreateRoundRect(rect.X, rect.Y, rect.Width, rect.Height, radius))
                g.FillPath(brush, path);
        }

        public static void FillRoundRectangle(this Graphics g, Brush brush, Rectangle rect, int radius)
        {
            using (GraphicsPath path = CreateRoundRect(rect.X, rect.Y, rect.Width, rect.Height, radius))
                g.FillPath(brush, path);
        }

        public static void FillRoundRectangle(this Graphics g, Brush brush, float x, float y, float width, float height, float radius)
        {
            using (GraphicsPath path = CreateRoundRect(x, y, width, height, radius))
                g.FillPath(brush, path);
        }

        public static void FillRoundRectangle(this Graphics g, Brush brush, int x, int y, int width, int height, int radius)
        {
            using (GraphicsPath path = CreateRoundRect(x, y, width, height, radius))
                g.FillPath(brush, path);
        }

        /// <summary>
        /// Outlines the same path the fill overloads use, so a fill and a draw with the same
        /// arguments line up.
        /// </summary>
        public static void DrawRoundRectangle(this Graphics g, Pen pen, RectangleF rect, float radius)
        {
            using (GraphicsPath path = CreateRoundRect(rect.X, rect.Y, rect.Width, rect.Height, radius))
                g.DrawPath(pen, path);
        }

        public static void DrawRoundRectangle(this Graphics g, Pen pen, Rectangle rect, int radius)
        {
            using (GraphicsPath path = CreateRoundRect(rect.X, rect.Y, rect.Width, rect.Height, radius))
                g.DrawPath(pen, path);
        }

        public static void DrawRoundRectangle(this Graphics g, Pen pen, float x, float y, float width, float height, float radius)
        {
            using (GraphicsPath path = CreateRoundRect(x, y, width, height, radius))
                g.DrawPath(pen, path);
        }

        public static void DrawRoundRectangle(this Graphics g, Pen pen, int x, int y, int width, int height, int radius)
        {
            using (GraphicsPath path = CreateRoundRect(x, y, width, height, radius))
                g.DrawPath(pen, path);
        }

        /// <summary>
        /// Traces clockwise from the top-left corner. Each corner is a quarter of an ellipse inside
        /// a square whose side is twice the radius, and straight edges join the corners. For
        /// example, with x 0, y 0, width 100, height 40 and radius 10, the top edge runs from 10 to
        /// 90 and the top-right arc sits in the square from (80, 0) to (100, 20).
        /// </summary>
        private static GraphicsPath CreateRoundRect(float x, float y, float width, float height, float radius)
        {
            float rightEdge = x + width;
            float bottomEdge = y + height;
            float rightInnerEdge = rightEdge - radius;
            float bottomInnerEdge = bottomEdge - radius;
            float leftInnerEdge = x + radius;
            float topInnerEdge = y + radius;
            float arcSize = radius * 2;
            float rightArcX = rightEdge - arcSize;
            float bottomArcY = bottomEdge - arcSize;

            GraphicsPath gp = new GraphicsPath();
            gp.StartFigure();
            // Arc angles are in degrees, clockwise from the positive x axis, so starting at 180
            // and sweeping 90 covers the top-left quarter.
            gp.AddArc(x, y, arcSize, arcSize, 180, 90); // Top Left
            gp.AddLine(leftInnerEdge, y, rightInnerEdge, y); // Top Edge
            gp.AddArc(rightArcX, y, arcSize, arcSize, 270, 90); // Top Right
            gp.AddLine(rightEdge, topInnerEdge, rightEdge, bottomInnerEdge); // Right Edge
            gp.AddArc(rightArcX, bottomArcY, arcSize, arcSize, 0, 90); // Bottom Right
            gp.AddLine(rightInnerEdge, bottomEdge, leftInnerEdge, bottomEdge); // Bottom Edge
            gp.AddArc(x, bottomArcY, arcSize, arcSize, 90, 90); // Bottom Left
            gp.AddLine(x, bottomInnerEdge, x, topInnerEdge); // Left Edge
            // Closing the figure joins the end of the left edge back to the start of the first
            // arc.
            gp.CloseFigure();
            return gp;
        } 
        #endregion

        #region Common Text Methods

        /// <summary>
        /// Places the string so it lies on the side of point named by align, using the same table
        /// as ComputeAlignLocation. For example, a 60 by 20 string at (100, 50) is drawn from (70,
        /// 40) with Centered and from (40, 30) with TopLeft.
        /// </summary>
        public static void DrawStringAligned(
                    this Graphics g, string s, Font font, Brush brush,
                    PointF point, Alignment align, StringFormat format)
        {
            SizeF sz;
            float x;
            float y;
            float halfWidth;
            float halfHeight;
            // The half sizes are passed in the order the parameters expect, height before width.
            // The x and y returned here are 0 and are replaced by the switch below.
            ComputeStringMetrics(g, s, font, out sz, out x, out y, out halfHeight, out halfWidth);

            switch (align)
            {
                // Default and any unnamed value share BottomRight's placement, where the anchor
                // becomes the text's top-left corner.
                default:
                case Alignment.BottomRight:
                    {
                        x = point.X;
                        y = point.Y;
                    }
                    break;
                case Alignment.TopRight:
                    {
                        x = point.X;
                        y = point.Y - sz.Height;
                    }
                    break;
                case Alignment.TopLeft:
                    {
                        x = point.X - sz.Width;
                        y = point.Y - sz.Height;
                    }
                    break;
                case Alignment.BottomLeft:
                    {
                        x = point.X - sz.Width;
                        y = point.Y;
                    }
                    break;
                case Alignment.Left:
                    {
                        x = point.X - sz.Width;
                        y = point.Y - halfHeight;
                    }
                    break;
                case Alignment.Right:
                    {
                        x = point.X;
                        y = point.Y - halfHeight;
                    }
                    break;
                case Alignment.Top:
                    {
                        x = point.X - halfWidth;
                        y = point.Y - sz.Height;
                    }
                    break;
                case Alignment.Bottom:
                    {
                        x = point.X - halfWidth;
                        y = point.Y;
                    }
                    break;
                case Alignment.Centered:
                    {
                        x = point.X - halfWidth;
                        y = point.Y - halfHeight;
                    }
                    break;
            }

            g.DrawString(s, font, brush, new PointF(x, y));
        }

        public static void DrawStringAligned(
                this Graphics g, string s, Font font, Brush brush,
                Point point, Alignment align, StringFormat format)
        {
            DrawStringAligned(g, s, font, brush, new PointF(point.X, point.Y), align, format);
        }

        public static void DrawStringAligned(this Graphics g, string s, Font font, Brush brush, Point point, Alignment align)
        {
            DrawStringAligned(g, s, font, brush, new PointF(point.X, point.Y), align, StringFormat.GenericDefault);
        }

        public static void DrawStringAligned(this Graphics g, string s, Font font, Brush brush, int x, int y, Alignment align)
        {
            DrawStringAligned(g, s, font, brush, new PointF(x, y), align, StringFormat.GenericDefault);
        }

        public static void DrawStringAligned(this Graphics g, string s, Font font, Brush brush, float x, float y, Alignment align)
        {
            DrawStringAligned(g, s, font, brush, new PointF(x, y), align, StringFormat.GenericDefault);
        }

        /// <summary>
        /// Also returns the box the text occupies. Its position is the aligned point, and its size
        /// is the measured size truncated to whole pixels by SizeF.ToSize.
        /// </summary>
        public static void DrawStringAligned(this Graphics g,
                                                    string s, Font font,
                                                    Brush brush, PointF point, Alignment align, out RectangleF rect)
        {
            SizeF sz;
            float x;
            float y;
            float halfWidth;
            float halfHeight;
            ComputeStringMetrics(g, s, font, out sz, out x, out y, out halfHeight, out halfWidth);
            ComputeAlignLocation(ref point, align, ref sz, ref x, ref y, halfHeight, halfWidth);
            g.DrawString(s, font, brush, new PointF(x, y));

            Size size = sz.ToSize();
            rect = new RectangleF(x, y, size.Width, size.Height);
        }

        /// <summary>
        /// Fills a background box first, then draws the text on top of it. The box is the truncated
        /// measured size, rounded to integer position and shrunk by 2 pixels on each side, so a 60
        /// by 20 box becomes 56 by 16.
        /// </summary>
        public static void DrawStringAligned(
            this Graphics g, string s, Font font, Brush brush, Brush bg, PointF point, Alignment align)
        {
            SizeF sz;
            float x;
            float y;
            float halfWidth;
            float halfHeight;
            ComputeStringMetrics(g, s, font, out sz, out x, out y, out halfHeight, out halfWidth);
            ComputeAlignLocation(ref point, align, ref sz, ref x, ref y, halfHeight, halfWidth);

            Size size = sz.ToSize();
            var rect = new RectangleF(x, y, size.Width, size.Height);
            var innerRect = Rectangle.Round(rect);
            innerRect.Inflate(-2, -2);
            g.FillRectangle(bg, innerRect);

            g.DrawString(s, font, brush, new PointF(x, y));
        }

        /// <summary>
        /// Works the same as the overload above, but also returns the box before it is shrunk.
        /// </summary>
        public static void DrawStringAligned(this Graphics g,
            string s, Font font,
            Brush brush, Brush bg, PointF point, Alignment align, out RectangleF rect)
        {
            SizeF sz;
            float x;
            float y;
            float halfWidth;
            float halfHeight;
            ComputeStringMetrics(g, s, font, out sz, out x, out y, out halfHeight, out halfWidth);
            ComputeAlignLocation(ref point, align, ref sz, ref x, ref y, halfHeight, halfWidth);

            Size size = sz.ToSize();
            rect = new RectangleF(x, y, size.Width, size.Height);
            Rectangle innerRect = Rectangle.Round(rect);
            innerRect.Inflate(-2, -2);
            g.FillRectangle(bg, innerRect);

            g.DrawString(s, font, brush, new PointF(x, y));
        }

        /// <summary>
        /// Writes the text's top-left corner into x and y from the anchor, the measured size and
        /// its halves; point and sz are not changed here.
        /// </summary>
        private static void ComputeAlignLocation(ref PointF point, Alignment align, ref SizeF sz, ref float x, ref float y, float halfHeight, float halfWidth)
        {
            switch (align)
            {
                default:
                case Alignment.BottomRight:
                    {
                        x = point.X;
                        y = point.Y;
                    }
                    break;
                case Alignment.TopRight:
                    {
                        x = point.X;
                        y = point.Y - sz.Height;
                    }
                    break;
                case Alignment.TopLeft:
                    {
                        x = point.X - sz.Width;
                        y = point.Y - sz.Height;
                    }
                    break;
                case Alignment.BottomLeft:
                    {
                        x = point.X - sz.Width;
                        y = point.Y;
                    }
                    break;
                case Alignment.Left:
                    {
                        x = point.X - sz.Width;
                        y = point.Y - halfHeight;
                    }
                    break;
                case Alignment.Right:
                    {
                        x = point.X;
                        y = point.Y - halfHeight;
                    }
                    break;
                case Alignment.Top:
                    {
                        x = point.X - halfWidth;
                        y = point.Y - sz.Height;
                    }
                    break;
                case Alignment.Bottom:
                    {
                        x = point.X - halfWidth;
                        y = point.Y;
                    }
                    break;
                case Alignment.Centered:
                    {
                        x = point.X - halfWidth;
                        y = point.Y - halfHeight;
                    }
                    break;
            }
        }

        /// <summary>
        /// Draws the text with its top-left corner at location, turned by angle degrees about that
        /// corner.
        /// </summary>
        public static void DrawStringRotated(
            this Graphics g, string s, Font font, Brush brush,
            PointF location, float angle)
        {

            SizeF sz;
            float x;
            float y;
            float halfWidth;
            float halfHeight;
            ComputeStringMetrics(g, s, font, out sz, out x, out y, out halfHeight, out halfWidth);
            ComputeAlignLocation(ref location, Alignment.Default, ref sz, ref x, ref y, halfHeight, halfWidth);

            RotateString(g, s, font, brush, angle, x, y);
        }

        /// <summary>
        /// Measures the string once. The x and y values are set to 0 only so they are assigned
        /// before the caller's alignment step replaces them.
        /// </summary>
        private static void ComputeStringMetrics(
            Graphics g, string s, Font font,
            out SizeF sz, out float x, out float y,
            out float halfHeight, out float halfWidth)
        {
            sz = g.MeasureString(s, font);
            x = 0;
            y = 0;
            halfHeight = sz.Height / 2;
            halfWidth = sz.Width / 2;
        }

        /// <summary>
        /// The rotation pivots on the aligned top-left point, not on the anchor, so for alignments
        /// other than BottomRight and Default the text swings around a point away from location.
        /// </summary>
        public static void DrawStringRotatedAligned(
            this Graphics g, string s, Font font, Brush brush,
            PointF location, Alignment align, float angle)
        {

            SizeF sz;
            float x;
            float y;
            float halfWidth;
            float halfHeight;
            ComputeStringMetrics(g, s, font, out sz, out x, out y, out halfHeight, out halfWidth);
            ComputeAlignLocation(ref location, align, ref sz, ref x, ref y, halfHeight, halfWidth);

            RotateString(g, s, font, brush, angle, x, y);
        }

        /// <summary>
        /// Like DrawStringRotatedAligned, but fills a rounded background behind the text with the
        /// given brush and corner radius.
        /// </summary>
        public static void DrawStringRotatedAlignedRound(
            this Graphics g, string s, Font font, Brush brush,
            PointF location, Alignment align, float angle, Brush bg, float radius)
        {

            SizeF sz;
            float x;
            float y;
            float halfWidth;
            float halfHeight;
            ComputeStringMetrics(g, s, font, out sz, out x, out y, out halfHeight, out halfWidth);
            ComputeAlignLocation(ref location, align, ref sz, ref x, ref y, halfHeight, halfWidth);

            RotateString(g, s, font, brush, bg, angle, x, y, radius);
        }

        private static void RotateString(Graphics g, string s, Font font, Brush brush, Brush bg,
                                         float angle, float x, float y, float radius)
        {
            Matrix mtxOld = g.Transform;
            SizeF sz = g.MeasureString(s, font);

            // Each Append step comes after the existing transform: it moves (x, y) to the origin,
            // rotates, and moves it back. The pivot is therefore (x, y) in the coordinates the
            // existing transform produces, which is where the text starts when that transform is
            // the identity.
            g.TranslateTransform(-x, -y, MatrixOrder.Append);
            g.RotateTransform(angle, MatrixOrder.Append);
            g.TranslateTransform(x, y, MatrixOrder.Append);

            RectangleF rect = new RectangleF(new PointF(x, y), sz);
            // Grows the measured box by 1 pixel on every side, so 60 by 20 at (10, 10) becomes 62
            // by 22 at (9, 9). The box is filled under the same rotation as the text.
            rect.Inflate(1, 1);

            g.FillRoundRectangle(bg, rect, radius);
            g.DrawString(s, font, brush, new PointF(x, y));
            // Restoring the saved matrix keeps the rotation from affecting later drawing on g.
            g.Transform = mtxOld;
        }

        private static void RotateString(Graphics g, string s, Font font, Brush brush, float angle, float x, float y)
        {
            Matrix mtxOld = g.Transform;

            g.TranslateTransform(-x, -y, MatrixOrder.Append);
            g.RotateTransform(angle, MatrixOrder.Append);
            g.TranslateTransform(x, y, MatrixOrder.Append);

            g.DrawString(s, font, brush, new PointF(x, y));
            g.Transform = mtxOld;
        } 
        #endregion

        #region Text Fitting

        /// <summary>
        /// Finds the font size and position that let label fill box without stretching. It measures
        /// the label once at 72 pixels to get its width-to-height ratio, fits that ratio to the
        /// box's full width or full height, whichever limits first, and centres the result. For
        /// example, a label measuring 288 by 72 (ratio 4) in a 200 by 100 box (ratio 2) takes the
        /// full width: the fit is 200 by 50, the location is the box corner plus (0, 25), and the
        /// font size is 50 × 72 / 72 = 50.
        /// </summary>
        public static void FitText(this Graphics g, string label, RectangleF box,
                                          FontFamily family, out float fontSize, out PointF location)
        {
            fontSize = 1.0f;
            location = PointF.Empty;

            float labelAspect = 0.0f;
            SizeF textSize = SizeF.Empty;

            // The temporary font is disposed once measured; only its measured size is kept.
            using (Font font = new Font(family, 72, GraphicsUnit.Pixel))
            {
                textSize = g.MeasureString(label, font);
                labelAspect = textSize.Width / textSize.Height;
            }

            float boxAspect = box.Width / box.Height;
            SizeF fitSize = SizeF.Empty;

            // Equal ratios take the full-width branch, and both branches then give the same fit.
            if (labelAspect >= boxAspect)
            {
                // Full width
                fitSize = new SizeF(box.Width, box.Width / labelAspect);
            }
            else
            {
                // Full height
                fitSize = new SizeF(box.Height * labelAspect, box.Height);
            }

            location = new PointF((box.Width - fitSize.Width) / 2 + box.Left, (box.Height - fitSize.Height) / 2 + box.Top);
            // The returned size is the pixel em size whose line height is the fitted height; it is
            // never below 1. A zero box height makes boxAspect infinite or NaN.
            fontSize = Math.Max(fitSize.Height * 72 / textSize.Height, 1);
        } 

        #endregion
    }
}
