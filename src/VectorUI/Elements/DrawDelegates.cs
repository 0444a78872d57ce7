/*
 * Draw hook delegates that run before an element draw and before or after a group draw, each given
 * Graphics.
 */
using System.Drawing;

namespace Common.VectorUI.Elements
{
    public delegate void BeforeDrawElementOverride(Element sender, Graphics g, Element element);
    [System.Serializable]
    public delegate void AfterDrawGroup(Group sender, Graphics g);
    public delegate void BeforeDrawGroup(Group sender, Graphics g);
}
