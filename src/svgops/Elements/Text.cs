/*
 * A text label with a position, nominal size, font family and a colour-override flag that Render
 * consults when choosing between the element colour and gray.
 */
using System;
using System.Drawing;

namespace Common.svgops.Elements
{
 public class Text : Element
 {
  public Text(SVGraphic graphic, Group grp, string value, PointF location, float size)
   : base(graphic, grp)
  {
   Value = value;
   Location = location;
   Size = size;
  }

  private FontFamily fontFamily = FontFamily.GenericSansSerif;
  public FontFamily FontFamily
  {
   get
   {
    return fontFamily;
   }
   set
   {
    fontFamily = value;
   }
  }

  private string value;
  public string Value
  {
   get
   {
    return this.value;
   }
   set
   {
    this.value = value;
   }
  }

  private PointF location;
  public PointF Location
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

  private bool textColorOverride;
  public bool TextColorOverride
  {
   get
   {
    return textColorOverride;
   }
   set
   {
    textColorOverride = value;
   }
  }

  private float size;
  public float Size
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

  /// <summary>
  /// Never returns below 1: size 4 at scale 0.1 gives 0.4, clamped to 1, so a font can still be
  /// built when zoomed far out.
  /// </summary>
  internal float ScaleSize(float scale)
  {
   return System.Math.Max(1f, size * scale);
  }

  /// <summary>
  /// Maps the anchor point into canvas coordinates; Render then shifts it to place the string.
  /// </summary>
  internal PointF ScaleLocation(float scale)
  {
   return Math.Scale(Graphic, Location, scale);
  }
 }
}
