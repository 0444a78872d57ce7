/*
 * A closed shape stored as a vertex list and a fill colour; Render fills it from the converted
 * vertex array produced here.
 */
using System;
using System.Collections.Generic;

namespace Common.svgops.Elements
{
 public class Polygon : Element
 {
  public Polygon(SVGraphic graphic, Group grp,
   List<System.Drawing.PointF> Points,
   System.Drawing.Color Fill
   )
   : base(graphic, grp)
  {
   this.Points = Points;
   this.Fill = Fill;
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

  private System.Drawing.Color fill;
  public System.Drawing.Color Fill
  {
   get
   {
    return fill;
   }
   set
   {
    fill = value;
   }
  }

  public override string ToString()
  {
   return "Polygon";
  }

  /// <summary>
  /// Builds a new array of the same length on each call, mapping each vertex through Math.Scale;
  /// Points must be set, and an empty list gives an empty array.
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
