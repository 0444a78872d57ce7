/*
 * A straight segment between two points in drawing units, with helpers that convert each endpoint
 * to canvas coordinates for the current zoom and scale.
 */
using System;

namespace Common.svgops.Elements
{
 public class Line : Element
 {
  public Line(SVGraphic graphic, Group grp,
   System.Drawing.PointF A, System.Drawing.PointF B)
   : base(graphic, grp)
  {
   this.A = A;
   this.B = B;
  }

  private System.Drawing.PointF a, b;
  public System.Drawing.PointF A
  {
   get
   {
    return a;
   }
   set
   {
    a = value;
   }
  }

  public System.Drawing.PointF B
  {
   get
   {
    return b;
   }
   set
   {
    b = value;
   }
  }

  public override string ToString()
  {
   return "Line";
  }

  /// <summary>
  /// Uses the owning graphic's zoom point and canvas center, so the result changes whenever those
  /// change; see Math.Scale.
  /// </summary>
  internal System.Drawing.PointF ScaledA(float scale)
  {
   return Common.svgops.Math.Scale(Graphic, A, scale);
  }

  internal System.Drawing.PointF ScaledB(float scale)
  {
   return Common.svgops.Math.Scale(Graphic, B, scale);
  }
 }
}
