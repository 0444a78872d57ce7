/*
 * Text-drawing hook delegates for a Group: two receive one bounds rectangle, one receives box and
 * text bounds plus SVGDrawEventArgs.
 */
using System.Drawing;
using Common.svgops.Elements;

namespace Common.svgops
{
    public delegate void OnBeforeDrawTextOverrideText(Group grp, Graphics g, RectangleF boxBounds, RectangleF textBounds, SVGDrawEventArgs args);
    public delegate void OnBeforeDrawTextOverride(Group grp, Graphics g, RectangleF bounds);
    public delegate void OnDrawTextOverride(Group grp, Graphics g, RectangleF bounds);
}
