/*
 * An open chain of points; Render either strokes it or, for elements that allow text override,
 * uses its bounding box as the label area.
 */
using System;
using System.Collections.Generic;

namespace Common.svgops.Elements
{
 public class Polyline : Element
 {
  public Polyline(SVGraphic graphic, Group grp, List<System.Drawing.PointF> points)
   : base(graphic, grp)
  {
   Points = points;
  }

  private List<System.Drawing.PointF> points;
  public List<System.Drawing.PointF> Points
  {
   get
   {
    return points;
   }
   set
   {
    points = value;
   }
  }

  public override string ToString()
  {
   return "Polyline";
  }

  /// <summary>
  /// Returns a new array on each call, with each point converted through Math.Scale into canvas
  /// coordinates.
  /// </summary>
  internal System.Drawing.PointF[] ScaledPoints(float scale)
  {
   System.Drawing.PointF[] ret = new System.Drawing.PointF[Points.Count];

   for (int i = 0; i < Points.Count; i++)
   {
    ret[i] = Common.svgops.Math.Scale(Graphic, Points[i], scale);
   }
   return ret;
  }
 }
}
