/*
 * Draws a parsed vector graphic onto a GDI+ surface. ToGraphics picks which top-level groups to
 * draw. RenderGroupToGraphics walks each group's subgroups and then its elements, culling them by
 * the view rectangle. RenderElementToGraphics dispatches on the element's concrete type to the
 * matching Graphics call. Coordinates and stroke widths are multiplied by the scale factor at draw
 * time, and groups are drawn in list order, so later groups paint over earlier ones.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;

namespace Common.VectorUI
{
    public class Render
    {

        public static void ToGraphics(VectorGraphic graphic, Graphics g, float scale, RectangleF viewRect)
        {
            g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // In selective mode BaseOnly picks a layer. When it is set, base groups are drawn and
            // drawing stops at the first visible non-base group. When it is clear, only non-base
            // groups are drawn and base groups are passed over.
            if (graphic.IsGroupSelective)
            {
                foreach (Elements.Group grp in graphic.Groups)
                {
                    if (grp.Visible)
                    {
                        if (grp.IsBase && graphic.BaseOnly)
                        {
                            RenderGroupToGraphics(graphic, grp, g, scale, viewRect);
                        }
                        else
                            if (!grp.IsBase && !graphic.BaseOnly)
                            {
                                RenderGroupToGraphics(graphic, grp, g, scale, viewRect);
                            }
                            else
                                if (graphic.BaseOnly && !grp.IsBase)
                                {
                                    return;
                                }

                    }
                }
            }
            else
            {
                foreach (Elements.Group grp in graphic.Groups)
                {
                    if (grp.Visible)
                    {
                        RenderGroupToGraphics(graphic, grp, g, scale, viewRect);
                    }
                }
            }
        }

        /// <summary>
        /// Returns whether anything was drawn in this group or any nested group; subgroups are
        /// drawn before the group's own elements, so the elements appear on top of them.
        /// </summary>
        private static bool RenderGroupToGraphics(VectorGraphic graphic, Elements.Group group, Graphics g, float scale, RectangleF viewRect)
        {
            bool isVisible = false;

            // NotifyPreDraw runs for every visited group, while NotifyDraw below runs only when
            // something in it was actually drawn.
            group.NotifyPreDraw(g);

            for (int i = 0; i < group.SubGroups.Count; i++)
            {
                if (group.SubGroups[i].Visible)
                {
                    if (RenderGroupToGraphics(graphic, group.SubGroups[i], g, scale, viewRect))
                    {
                        isVisible = true;
                    }
                }
            }

            for (int i = 0; i < group.Elements.Count; i++)
            {
                // An element is skipped when its bounds miss the view rectangle, unless the group
                // sets IntersectOverride to draw everything.
                if (group.IntersectOverride || group.Elements[i].bounds.IntersectsWith(viewRect))
                {
                    if (group.Elements[i].Visible)
                    {
                        isVisible = true;
                        RenderElementToGraphics(graphic, group.Elements[i], g, scale, viewRect);
                    }

                }
            }
            if (isVisible)
                group.NotifyDraw(g);
            return isVisible;
        }

        private static void RenderElementToGraphics(VectorGraphic graphic, Elements.Element element, Graphics g, float scale, RectangleF viewRect)
        {
            bool OverrideColor = false;
            Elements.Element overridenElement = null;
            // DoOverride may substitute another element, which is then drawn in place of this one
            // with its own type and colours.
            if (element.DoOverride(g, ref overridenElement))
            {
                element = overridenElement;
            }

            // This pen, coloured from element.Color, is used only for lines and polylines;
            // polygons, rectangles and ellipses stroke with their own Stroke colour.
            using (Pen p = new Pen(element.Color))
            {
                p.LineJoin = LineJoin.Round;
                p.StartCap = LineCap.Round;
                p.EndCap = LineCap.Round;

                p.Width = element.StrokeWidth * scale;
                //	Line start
                if (element is Elements.Line)
                {
                    Elements.Line l = element as Elements.Line;
                    g.DrawLine(p, l.ScaledA(scale), l.ScaledB(scale));
                }
                //	Line end
                //	Polyline start
                else if (element is Elements.Polyline)
                {
                    Elements.Polyline l = element as Elements.Polyline;
                    g.DrawLines(p, l.ScaledPoints(scale));
                }
                //	Polyline end
                //	Polygon start
                else if (element is Elements.Polygon)
                {
                    Elements.Polygon l = element as Elements.Polygon;
                    PointF[] pointArray = l.ScaledPoints(scale);
                    using (SolidBrush b = new SolidBrush(l.Fill))
                    {
                        g.FillPolygon(b, pointArray);
                    }
                    using (Pen strokePen = new Pen(l.Stroke))
                    {
                        strokePen.Width = element.StrokeWidth * scale;
                        g.DrawPolygon(strokePen, pointArray);
                    }
                }
                //	Polygon end
                //	Text start
                else if (element is Elements.Text)
                {
                    Elements.Text l = element as Elements.Text;
                    // The font is sized at three quarters of the scaled text size.
                    Font font = new Font(FontFamily.GenericSansSerif, l.ScaleSize(scale) * 0.75f, FontStyle.Bold);
                    SizeF sz = g.MeasureString(l.Value, font);
                    PointF start = l.ScaleLocation(scale);


                    // Moves the anchor up by 80% of the measured height, less TextNudgeY: a height
                    // of 20 and a nudge of 2 lower Y by 14.
                    start.Y -= sz.Height * 0.8f - graphic.TextNudgeY;

                    // X shifts left by a fifth of the measured height, less TextNudgeX.
                    start.X -= sz.Height * 0.2f - graphic.TextNudgeX;

                    Color C;
                    C = l.Fill;
                    // The local flag stays false, so gray replaces the fill whenever the graphic's
                    // OverrideColor is set.
                    if (!OverrideColor && graphic.OverrideColor)
                    {
                        C = Color.Gray;
 
                    }


                    g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                    using (SolidBrush b = new SolidBrush(C))
                    {
                        g.DrawString(l.Value, font, b, start);
                    }
                }
                //	Text End
                //	Rect start
                else if (element is Elements.Rect)
                {
                    Elements.Rect r = element as Elements.Rect;
                    RectangleF rect = r.Scaled(scale);
                    // The transform is saved so that the rotation applied to this rectangle does
                    // not carry over to later elements.
                    Matrix originalMatrix = g.Transform;
                    if (!r.Matrix.Equals(VectorMatrix.Identity))
                    {
                        // Only the rotation is taken from the matrix: for a=0 and b=1, Atan2 gives
                        // 90 degrees, applied around the rectangle's centre; the scale and
                        // translation parts are not used here.
                        float angle = (float)(System.Math.Atan2(r.Matrix.b, r.Matrix.a) * 180 / System.Math.PI);
                        // The Graphics.Transform getter returns a copy, so the rotated matrix must
                        // be assigned back to take effect.
                        Matrix transMat = g.Transform;
                        transMat.RotateAt(angle, new PointF(rect.Location.X + rect.Width / 2, rect.Location.Y + rect.Height / 2));
                        g.Transform = transMat;
                    }
                    using (SolidBrush b = new SolidBrush(element.Fill))
                    {
                        g.FillRectangle(b, rect);
                    }
                    using (Pen strokePen = new Pen(element.Stroke))
                    {
                        strokePen.Width = element.StrokeWidth * scale;
                        g.DrawRectangle(strokePen, rect.X, rect.Y, rect.Width, rect.Height);
                    }

                    g.Transform = originalMatrix;
                }
                //	Rect end
                //	Circle
                else if (element is Elements.Ellipse)
                {
                    Elements.Ellipse l = element as Elements.Ellipse;
                    // Location and size are scaled separately and then combined into the bounding
                    // rectangle of the ellipse.
                    PointF ptLoc = Math.Scale(graphic, l.Location, scale);
                    SizeF ptSize = Math.Scale(l.Size, scale);
                    RectangleF rect = new RectangleF(ptLoc, ptSize);

                    using (SolidBrush b = new SolidBrush(element.Fill))
                    {
                        g.FillEllipse(b, rect);
                    }
                    using (Pen strokePen = new Pen(l.Stroke))
                    {
                        strokePen.Width = l.StrokeWidth * scale;
                        g.DrawEllipse(strokePen, rect);
                    }
                }
                //	Circle end
            }

        }


    }
}
