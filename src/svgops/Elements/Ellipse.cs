/*
 * An ellipse element holding a top-left location and a width/height size in unscaled drawing
 * units; Render maps the location through the zoom transform and only multiplies the size by the
 * scale.
 */
namespace Common.svgops.Elements
{
 public class Ellipse : Element
 {
  public Ellipse(SVGraphic graphic, Group grp,
   System.Drawing.PointF location,
   System.Drawing.SizeF size)
   : base(graphic, grp)
  {
   this.Size = size;
   this.Location = location;
  }

  private System.Drawing.SizeF size;
  public System.Drawing.SizeF Size
  {
   get
   {
    return size;
   }
   set
   {
    size = value;
   }
  }

  private System.Drawing.PointF location;
  public System.Drawing.PointF Location
  {
   get
   {
    return location;
   }
   set
   {
    location = value;
   }
  }

  public override string ToString()
  {
   return "Ellipse";
  }
 }
}
