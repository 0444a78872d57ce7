/*
 * A named tree of drawing elements whose style setters cascade recursively to every nested group
 * and to each of its own elements, so setting a property on a top-level group restyles the whole
 * subtree. Both child lists are created lazily on first read, and groups can be ordered by ID
 * through GroupComparer.
 */
using System;
using System.Collections.Generic;

namespace Common.svgops.Elements
{
 public class Group
 {
  public Group(string ID)
  {
   this.ID = ID;
  }

  /// <summary>
  /// Left null until SubGroups is read; the style setters test this field directly, so cascading
  /// never allocates an empty subgroup list.
  /// </summary>
  private List<Group> subGroups;
  public List<Group> SubGroups
  {
   get
   {
    if (subGroups == null)
    {
     subGroups = new List<Group>();
    }
    return subGroups;
   }
   set
   {
    subGroups = value;
   }
  }

  public SVGMatrix transform;
  List<Element> elements;
  public List<Element> Elements
  {
   get
   {
    if (elements == null)
    {
     elements = new List<Element>();
    }
    return elements;
   }
   set
   {
    elements = value;
   }
  }

  /// <summary>
  /// Setting hover marks this group, all nested groups and every element; Render reads the element
  /// flag to draw corner brackets around text-override labels.
  /// </summary>
  private bool hover;
  public bool Hover
  {
   get
   {
    return hover;
   }
   set
   {
    hover = value;
    if (subGroups != null)
    {

     foreach (var g in subGroups)
     {
      g.Hover = value;
     }
    }
    foreach(Element e in this.Elements)
    {
     e.Hover = value;
    }
   }
  }

  System.Drawing.Color textOverrideBackColor = System.Drawing.Color.Transparent;
  public System.Drawing.Color TextOverrideBackColor
  {
   get
   {
    return textOverrideBackColor;
   }
   set
   {
    textOverrideBackColor = value;
    if (subGroups != null)
    {
     foreach (var g in subGroups)
     {
      g.TextOverrideBackColor = value;
     }
    }
    foreach (Element e in this.Elements)
    {
     e.TextOverrideBackColor = value;
    }
   }
  }


  private string id;
  public string ID
  {
   get
   {
    return id;
   }
   set
   {
    id = value;
   }
  }

  private System.Drawing.Color drawColor;
  public System.Drawing.Color DrawColor
  {
   get
   {
    return drawColor;
   }
   set
   {
    drawColor = value;
    if (subGroups != null)
    {
     foreach (var g in subGroups)
     {
      g.DrawColor = value;
     }
    }
    foreach (Element e in this.Elements)
    {
     e.Color = value;
    }
   }
  }

  /// <summary>
  /// Besides recolouring, each Text element is flagged with TextColorOverride, which makes Render
  /// keep that colour instead of falling back to gray for thin pens; DrawColor sets the same colour
  /// without the flag.
  /// </summary>
  private System.Drawing.Color textColor;
  public System.Drawing.Color TextColor
  {
   get
   {
    return textColor;
   }
   set
   {
    textColor = value;
    if (subGroups != null)
    {

     foreach (var g in subGroups)
     {
      g.TextColor = value;
     }
    }
    foreach (Element e in this.Elements)
    {
     if (e is Text)
     {
      (e as Text).TextColorOverride = true;
     }
     e.Color = value;
    }
   }
  }

  /// <summary>
  /// Only Text elements receive the font; other element types are skipped.
  /// </summary>
  private System.Drawing.FontFamily fontFamily;
  public System.Drawing.FontFamily FontFamily
  {
   get
   {
    return fontFamily;
   }
   set
   {
    fontFamily = value;
    if (subGroups != null)
    {
     foreach (var g in subGroups)
     {
      g.FontFamily = value;
     }
    }
    foreach (Element e in this.Elements)
    {
     if (e is Text)
     {
      (e as Text).FontFamily = value;
     }
    }
   }
  }

  System.Drawing.Drawing2D.LineCap cap;
  public System.Drawing.Drawing2D.LineCap Cap
  {
   get
   {
    return cap;
   }
   set
   {
    cap = value;
    if (subGroups != null)
    {
     foreach (var g in subGroups)
     {
      g.Cap = value;
     }
    }
    foreach (Element e in this.Elements)
    {
     e.Cap = value;
    }
   }
  }

  int lineWidth;
  public int LineWidth
  {
   get
   {
    return lineWidth;
   }
   set
   {
    lineWidth = value;
    if (subGroups != null)
    {
     foreach (var g in subGroups)
     {
      g.LineWidth = value;
     }
    }
    foreach (Element e in this.Elements)
    {
     e.LineWidth = value;
    }
   }
  }


  /// <summary>
  /// Falls back to " -- " when no ID is set.
  /// </summary>
  public override string ToString()
  {
   return ID ?? " -- ";
  }


  /// <summary>
  /// Returns a fresh comparer on each access.
  /// </summary>
  public static GroupComparer Comparer
  {
   get
   {
    return new GroupComparer();
   }
  }
 }

 public class GroupComparer : IComparer<Group>
 {
  #region IComparer<Group> Members

  /// <summary>
  /// Orders by ID with String.Compare, so a group with a null ID sorts before any named one.
  /// </summary>
  public int Compare(Group x, Group y)
  {
   return String.Compare(x.ID, y.ID);
  }

  #endregion
 }
}
