/*
 * Draws a parsed graphic with GDI+ by walking its groups depth-first and painting each element at
 * a given scale through the zoom transform in Math. Ordinary elements are stroked or filled from
 * their own colour, width and cap. Elements that allow text override instead get a label box taken
 * from their polyline bounds, with SVGraphic hooks called around the label drawing. The bitmap
 * entry points clear the image with the graphic's back colour first.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace Common.svgops
{
 public class Render
 {
  /// <summary>
  /// Renders the graphic at its given size to the supplied graphics object.
  /// </summary>
  public static void ToGraphics(SVGraphic graphic, Graphics g, float scale)
  {
   ConfigureQuality(g);

   // With exactly two groups and a first ID starting with DESCRIPTORS, the second group is drawn
   // first so the descriptors group paints on top.
   if (graphic.Groups.Count == 2
    && graphic.Groups[0].ID.StartsWith("DESCRIPTORS"))
   {
    RenderGroupToGraphics(graphic, graphic.Groups[1], g, scale);
    RenderGroupToGraphics(graphic, graphic.Groups[0], g, scale);
    return;
   }

   // Otherwise groups are drawn in list order, later ones over earlier ones.
   for (int i = 0; i < graphic.Groups.Count; i++)
   {
    RenderGroupToGraphics(graphic, graphic.Groups[i], g, scale);
   }
  }

  /// <summary>
  /// Creates a new bitmap at the full size of the graphic.
  /// </summary>
  public static Bitmap ToBitmap(SVGraphic graphic, float scale)
  {
   Bitmap toRet;
   toRet = new Bitmap(graphic.Bounds.Size.Width, graphic.Bounds.Size.Height);
   DoRender(graphic, ref toRet, scale);
   return toRet;
  }

  public static Bitmap ToBitmap(SVGraphic graphic, Bitmap bmp, float scale)
  {
   DoRender(graphic, ref bmp, scale);
   return bmp;
  }

  private static void DoRender(SVGraphic graphic, ref Bitmap bmp, float scale)
  {
   // The Graphics is disposed after drawing, while the bitmap stays with the caller.
   using (Graphics g = Graphics.FromImage(bmp))
   {
    g.Clear(graphic.BackColor);
    ToGraphics(graphic, g, scale);
   }
  }

  private static void ConfigureQuality(Graphics g)
  {
   g.TextRenderingHint = TextRenderingHint.AntiAlias;
   g.SmoothingMode = SmoothingMode.HighQuality;
   g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
  }

  private static void RenderGroupToGraphics(SVGraphic graphic, Common.svgops.Elements.Group group, Graphics g, float scale)
  {
   // Subgroups are drawn before the group's own elements, so those elements end up over their
   // nested groups.
   for (int i = 0; i < group.SubGroups.Count; i++)
   {
    RenderGroupToGraphics(graphic, group.SubGroups[i], g, scale);
   }

   for (int i = 0; i < group.Elements.Count; i++)
   {
    RenderElementToGraphics(graphic, group.Elements[i], g, scale);
   }
  }

  private static void RenderElementToGraphics(SVGraphic graphic, Common.svgops.Elements.Element element, Graphics g, float scale)
  {
   bool keepTextColor = false;
   using (Pen pen = new Pen(element.Color))
   {

    // Floored at 0.001 so a zero LineWidth still gives a valid pen.
    pen.Width = System.Math.Max(element.LineWidth * scale, 0.001f);
    pen.StartCap = element.Cap;
    pen.EndCap = element.Cap;
    pen.LineJoin = LineJoin.Round;

    // Widths above 1 pixel keep text in its own colour; LineWidth 1 at scale 0.5 gives 0.5, so
    // unflagged text is drawn gray.
    if (pen.Width > 1)
    {
     keepTextColor = true;
    }
    if (!element.AllowsTextOverride)
    {
     if (element is Common.svgops.Elements.Line)
     {
      Common.svgops.Elements.Line line = element as Common.svgops.Elements.Line;
      g.DrawLine(pen, line.ScaledA(scale), line.ScaledB(scale));
     }
     else if (element is Common.svgops.Elements.Polyline)
     {
      Common.svgops.Elements.Polyline polyline = element as Common.svgops.Elements.Polyline;
      g.DrawLines(pen, polyline.ScaledPoints(scale));
     }
     else if (element is Common.svgops.Elements.Polygon)
     {
      Common.svgops.Elements.Polygon polygon = element as Common.svgops.Elements.Polygon;
      using (SolidBrush fill = new SolidBrush(element.Color))
      {
       PointF[] points = polygon.ScaledPoints(scale);

       g.FillPolygon(fill, points);
      }
     }
     else if (element is Common.svgops.Elements.Text)
     {
      Common.svgops.Elements.Text text = element as Common.svgops.Elements.Text;
      // The font size is the clamped scaled size times 0.65.
      using (System.Drawing.Font font = new Font(text.FontFamily, text.ScaleSize(scale) * 0.65F))
      {
       SizeF size = g.MeasureString(text.Value, font);
       PointF p = text.ScaleLocation(scale);

       // Moves the anchor up by 80% of the measured height and left by 15%, so the point acts
       // roughly as the text baseline, since DrawString places the top-left corner there.
       p.Y -= size.Height * 0.8F;
       p.X -= size.Height * 0.15F;

       Color textColor = text.Color;
       if (!keepTextColor)
       {
        textColor = Color.Gray;
       }

       // TextColorOverride wins over the gray fallback and restores the element colour.
       if (text.TextColorOverride)
       {
        textColor = text.Color;
       }
       using (SolidBrush fill = new SolidBrush(textColor))
       {
        g.DrawString(text.Value, font, fill, p);
       }
      }
     }
     else if (element is Common.svgops.Elements.Rect)
     {
      // Filled first, then outlined with the pen, so the border stays visible over the fill.
      RectangleF rect = (element as Common.svgops.Elements.Rect).Scaled(scale);
      using (SolidBrush b = new SolidBrush(element.Fill))
      {
       g.FillRectangle(b, rect);
      }
      g.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
     }
     else if (element is Common.svgops.Elements.Ellipse)
     {
      Common.svgops.Elements.Ellipse el = element as Common.svgops.Elements.Ellipse;
      // The location goes through the full point transform, while the size is only multiplied by
      // the scale.
      PointF l = svgops.Math.Scale(graphic, el.Location, scale);
      SizeF s = svgops.Math.Scale(el.Size, scale);
      RectangleF r = new RectangleF(l, s);

      using (SolidBrush b = new SolidBrush(element.Fill))
      {
       g.FillEllipse(b, r);
      }
      g.DrawEllipse(pen, r);
     }
    }
    else
    {
     // Label bounds are computed once and cached on the element; only polylines supply bounds, and
     // an empty result is not stored, so it is tried again on the next render.
     if (!element.HasComputedTextBounds)
     {
      RectangleF bounds = RectangleF.Empty;

      if (element is Common.svgops.Elements.Polyline)
      {
       bounds = Common.svgops.Parse.ComputeTextBounds(element as Common.svgops.Elements.Polyline);
      }
      if (bounds != RectangleF.Empty)
      {
       element.ComputedTextBounds = bounds;
      }
     }

     if (element.HasComputedTextBounds)
     {
      RectangleF labelBounds = Common.svgops.Math.Scale(graphic, element.ComputedTextBounds, scale);

      // Called before any label painting, with the label rectangle in canvas pixels.
      graphic.BeforeDrawTextOverride(element.Grp, g, labelBounds);

      if (!String.IsNullOrEmpty(element.TextOverride))
      {
       // The element's own background wins over the graphic default unless it is transparent.
       Color bg = graphic.TextOverrideBackColor;
       if (element.TextOverrideBackColor != Color.Transparent)
       {
        bg = element.TextOverrideBackColor;
       }

       using (SolidBrush b = new SolidBrush(bg))
       {
        // A zero radius gives square corners; otherwise the radius is multiplied by the scale.
        if (graphic.TextOverrideRadius == 0)
        {
         g.FillRectangle(b, labelBounds);
        }
        else
        {
         g.FillRoundRectangle(b, labelBounds, scale * graphic.TextOverrideRadius);
        }
       }

       // Bold pixel-size font at 70% of the label height times TextOverrideFontSize.
       using (Font f = new Font(graphic.TextOverrideFamily, (labelBounds.Height * 0.7f * graphic.TextOverrideFontSize), FontStyle.Bold, GraphicsUnit.Pixel))
       {
        SizeF sz = g.MeasureString(element.TextOverride, f);

        // Right-aligned and vertically centered: a 100 by 40 label with 30 by 20 text gives an
        // offset of (70, 10).
        PointF tl = new PointF(labelBounds.X + (labelBounds.Width - sz.Width),
         labelBounds.Y + (labelBounds.Height - sz.Height) / 2F);

        SVGDrawEventArgs te = new SVGDrawEventArgs();
        // Handlers receive the computed text rectangle and can turn off the default black text
        // through DrawDefault.
        graphic.BeforeDrawTextOverrideText(element.Grp, g, labelBounds, new RectangleF(tl, sz), te);

        if (te.DrawDefault)
        {
         g.DrawString(element.TextOverride, f, Brushes.Black, tl);
        }
       }
      }

      if (element.Hover)
      {
       // Hover draws white L-shaped brackets at the four corners, each arm 10% of the label width,
       // e.g. 20 pixels on a 200-pixel label.
       float step = labelBounds.Width * 0.1F;

       g.DrawLine(Pens.White, labelBounds.Left, labelBounds.Top, labelBounds.Left + step, labelBounds.Top);
       g.DrawLine(Pens.White, labelBounds.Left, labelBounds.Top, labelBounds.Left, labelBounds.Top + step);

       g.DrawLine(Pens.White, labelBounds.Right, labelBounds.Top, labelBounds.Right - step, labelBounds.Top);
       g.DrawLine(Pens.White, labelBounds.Right, labelBounds.Top, labelBounds.Right, labelBounds.Top + step);

       g.DrawLine(Pens.White, labelBounds.Right, labelBounds.Bottom, labelBounds.Right, labelBounds.Bottom - step);
       g.DrawLine(Pens.White, labelBounds.Right, labelBounds.Bottom, labelBounds.Right - step, labelBounds.Bottom);

       g.DrawLine(Pens.White, labelBounds.Left, labelBounds.Bottom, labelBounds.Left, labelBounds.Bottom - step);
       g.DrawLine(Pens.White, labelBounds.Left, labelBounds.Bottom, labelBounds.Left + step, labelBounds.Bottom);
      }

      // The last hook runs after the background, text and hover marks.
      graphic.DrawTextOverride(element.Grp, g, labelBounds);
     }
    }
   }
  }
 }
}
