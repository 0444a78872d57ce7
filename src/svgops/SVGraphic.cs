using System;
using System.Collections.Generic;
using Common.svgops.Elements;
using System.Drawing;
using System.Xml;

namespace Common.svgops
{
    // Creates a new SVGraphic drawing from a graphic element in XML
    public class SVGraphic
    {
        #region events
        public event OnDrawTextOverride onDrawTextOverride;
        public event OnBeforeDrawTextOverride onBeforeDrawTextOverride;
        public event OnBeforeDrawTextOverrideText onBeforeDrawTextOverrideText;

        internal void DrawTextOverride(Group grp, Graphics g, RectangleF bounds)
        {
            if (onDrawTextOverride != null)
                onDrawTextOverride(grp, g, bounds);
        }
        internal void BeforeDrawTextOverride(Group grp, Graphics g, RectangleF bounds)
        {
            if (onBeforeDrawTextOverride != null)
                onBeforeDrawTextOverride(grp, g, bounds);
        }
        internal void BeforeDrawTextOverrideText(Group grp, Graphics g, RectangleF boxBounds, RectangleF textBounds, SVGDrawEventArgs args)
        {
            if (onBeforeDrawTextOverrideText != null)
                onBeforeDrawTextOverrideText(grp, g, boxBounds, textBounds, args);
        }
        #endregion
        #region variables
        private Color backColor = Color.Black;
        private Color textOverrideBackColor = Color.FromArgb(255, 185, 50);
        private float textOverrideRadius = 0;
        private float textOverrideFontSize = 1.0f;
        private Rectangle bounds;
        private PointF zoomPoint;
        private int canvasHalfWidth;
        private int canvasHalfHeight;
        private List<Group> groups;
        private FontFamily textOverrideFamily;

        /// <summary>
        /// Specifies the back ground color for rendering/drawing a Graphic
        /// </summary>
        public Color BackColor
        {
            get
            {
                return backColor;
            }
            set
            {
                backColor = value;
            }
        }

        /// <summary>
        /// Percent of each corner that is rounded [0 to 1]
        /// </summary>
        public float TextOverrideRadius
        {
            get
            {
                return textOverrideRadius;
            }
            set
            {
                textOverrideRadius = value;
            }
        }
        /// <summary>
        /// Background color of the textoverride box
        /// </summary>
        public Color TextOverrideBackColor
        {
            get
            {
                return textOverrideBackColor;
            }
            set
            {
                textOverrideBackColor = value;
            }
        }
        /// <summary>
        /// The bounds of the drawing
        /// </summary>
        public Rectangle Bounds
        {
            get
            {
                return bounds;
            }
            set
            {
                bounds = value;
            }
        }
        /// <summary>
        /// The point to zoom in from
        /// </summary>
        public PointF ZoomPoint
        {
            get
            {
                return zoomPoint;
            }
            set
            {
                zoomPoint = value;
            }
        }
        /// <summary>
        /// Gets and sets the canvas half width
        /// </summary>
        public int CanvasHalfWidth
        {
            get
            {
                return canvasHalfWidth;
            }
            set
            {
                canvasHalfWidth = value;
            }
        }
        /// <summary>
        /// Gets and sets the canvas half height
        /// </summary>
        public int CanvasHalfHeight
        {
            get
            {
                return canvasHalfHeight;
            }
            set
            {
                canvasHalfHeight = value;
            }
        }
        /// <summary>
        /// A collection of vector groups
        /// </summary>
        public List<Group> Groups
        {
            get
            {
                if (groups == null)
                {
                    groups = new List<Group>();
                }
                return groups;
            }
            set
            {
                groups = value;
            }
        }
        /// <summary>
        /// The font family to use for the text overlay boxes, typically a script font
        /// </summary>
        public FontFamily TextOverrideFamily
        {
            get
            {
                return this.textOverrideFamily;
            }
            set
            {
                this.textOverrideFamily = value;
            }
        }
        /// <summary>
        /// The final text size point to use for the font family
        /// </summary>
        public float TextOverrideFontSize
        {
            get
            {
                return this.textOverrideFontSize;
            }
            set
            {
                this.textOverrideFontSize = value;
            }
        }
        #endregion
        /// <summary>
        /// Init the XML based vector file
        /// </summary>
        /// <param name="xmlData"></param>
        public SVGraphic(XmlDocument xmlData, float scaleFactor)
        {
            XmlNodeList graphics = xmlData.GetElementsByTagName("svg");
            if (graphics != null && graphics.Count == 1)
            {
                ParseFromRoot(graphics[0], scaleFactor);
            }
        }

        /// <summary>
        /// Parses graphics starting from the root SVG element
        /// </summary>
        /// <param name="svgRoot"></param>
        private void ParseFromRoot(XmlNode svgRoot, float scaleFactor)
        {
            // A root without width and height keeps the bounds it had.
            if (svgRoot.Attributes["width"] != null && svgRoot.Attributes["height"] != null)
            {
                this.Bounds = new Rectangle(
                    new Point(0, 0),
                    new Size(
                        Parse.ToPixelSize(svgRoot.Attributes["width"].Value),
                        Parse.ToPixelSize(svgRoot.Attributes["height"].Value)
                        )
                    );
            }

            for (int i = 0; i < svgRoot.ChildNodes.Count; i++)
            {
                XmlNode child = svgRoot.ChildNodes[i];
                if (child is XmlElement)
                {
                    XmlElement rootChildElement = (XmlElement)child;
                    if (rootChildElement.Name == "g")
                    {
                        string id = "";
                        if (rootChildElement.HasAttribute("id"))
                        {
                            id = rootChildElement.Attributes["id"].Value;
                        }
                        else
                        {
                            id = Guid.NewGuid().ToString();
                        }
                        Group g = new Group(Parse.CleanID(id));

                        SVGMatrix mat = new SVGMatrix(1, 0, 0, 1, 0, 0);

                        if (rootChildElement.HasAttribute("transform"))
                        {
                            mat = this.ParseTransform(rootChildElement.Attributes["transform"].Value.Trim());
                        }
                        g.transform = mat;
                        ParseGroup(rootChildElement, g, scaleFactor);
                        this.Groups.Add(g);
                    }
                }
            }
        }
        /// <summary>
        /// Parses the transformation from XML for a group, typically only one transform a group a attribute is
        /// all that is necessary
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private SVGMatrix ParseTransform(string value)
        {
            SVGMatrix mat = new SVGMatrix(1, 0, 0, 1, 0, 0);
            if (value.StartsWith("matrix"))
            {
                string matrix = value.Substring(7, value.Length - 8);
                string[] numbers = matrix.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                System.Globalization.CultureInfo inv = System.Globalization.CultureInfo.InvariantCulture;
                mat = new SVGMatrix(float.Parse(numbers[0], inv), float.Parse(numbers[1], inv), float.Parse(numbers[2], inv), float.Parse(numbers[3], inv), float.Parse(numbers[4], inv), float.Parse(numbers[5], inv));
            }
            return mat;
        }
        /// <summary>
        /// Parses a the valid elements of a group, the group should contain a vertice, and optionally a transformation matrix
        /// process when parsing
        /// </summary>
        /// <param name="groupNode"></param>
        /// <param name="group"></param>
        private void ParseGroup(XmlNode groupNode, Group group, float scaleFactor)
        {
            XmlNodeList groupList = groupNode.ChildNodes;

            for (int i = 0; i < groupList.Count; i++)
            {
                XmlNode groupChild = groupList[i];
                if (groupChild is XmlElement)
                {
                    XmlElement groupChildElement = (XmlElement)groupChild;

                    if (groupChildElement.Name == "g")
                    {
                        string id = "";
                        if (groupChildElement.HasAttribute("id"))
                        {
                            id = groupChildElement.Attributes["id"].Value;
                        }
                        else
                        {
                            id = Guid.NewGuid().ToString();
                        }
                        Group g = new Group(Parse.CleanID(id));
                        SVGMatrix mat = new SVGMatrix(1, 0, 0, 1, 0, 0);
                        if (groupChildElement.HasAttribute("transform"))
                        {
                            mat = this.ParseTransform(groupChildElement.Attributes["transform"].Value.Trim());
                        }
                        g.transform = mat;
                        ParseGroup(groupChildElement, g, scaleFactor);
                        group.SubGroups.Add(g);
                    }
                    if (groupChildElement.Name == "line")
                    {
                        float x1 = Convert.ToSingle(groupChildElement.Attributes["x1"].Value, System.Globalization.CultureInfo.InvariantCulture);
                        float x2 = Convert.ToSingle(groupChildElement.Attributes["x2"].Value, System.Globalization.CultureInfo.InvariantCulture);
                        float y1 = Convert.ToSingle(groupChildElement.Attributes["y1"].Value, System.Globalization.CultureInfo.InvariantCulture);
                        float y2 = Convert.ToSingle(groupChildElement.Attributes["y2"].Value, System.Globalization.CultureInfo.InvariantCulture);

                        SVGMatrix mat = group.transform;

                        // Transform
                        float tx1 = x1 * mat.a + y1 * mat.c + mat.e;
                        y1 = x1 * mat.b + y1 * mat.d + mat.f;
                        x1 = tx1;
                        float tx2 = x2 * mat.a + y2 * mat.c + mat.e;
                        y2 = x2 * mat.b + y2 * mat.d + mat.f;
                        x2 = tx2;

                        // Scale
                        x1 = x1 * scaleFactor;
                        x2 = x2 * scaleFactor;
                        y1 = y1 * scaleFactor;
                        y2 = y2 * scaleFactor;

                        group.Elements.Add(new Line(this, group, new PointF(x1, y1), new PointF(x2, y2)));
                    }

                    if (groupChildElement.Name == "polyline")
                    {
                        if (groupChildElement.HasAttribute("fill") && groupChildElement.Attributes["fill"].Value != "none")
                        {
                            Color fillColor = Parse.Color(groupChildElement.Attributes["fill"].Value);
                            group.Elements.Add(new Polygon(this, group, Parse.Points(groupChildElement.Attributes["points"].Value, scaleFactor), fillColor));
                        }
                        else
                        {
                            group.Elements.Add(new Polyline(this, group, Parse.Points(groupChildElement.Attributes["points"].Value, scaleFactor)));
                        }
                    }
                    if (groupChildElement.Name == "polygon")
                    {
                        Color fillColor = Color.Transparent;
                        if (groupChildElement.HasAttribute("fill"))
                        {
                            fillColor = Parse.Color(groupChildElement.Attributes["fill"].Value);
                        }

                        group.Elements.Add(new Polygon(this, group, Parse.Points(groupChildElement.Attributes["points"].Value, scaleFactor), fillColor));
                    }
                    if (groupChildElement.Name == "rect")
                    {
                        Color fillColor = Color.Transparent;
                        if (groupChildElement.HasAttribute("fill"))
                        {
                            fillColor = Parse.Color(groupChildElement.Attributes["fill"].Value);
                        }

                        group.Elements.Add(new Rect(this, group, Parse.Rect(groupChildElement, scaleFactor)) { Fill = fillColor });
                    }
                    if (groupChildElement.Name == "text")
                    {
                        group.Elements.Add(new Text(this, group, groupChildElement.InnerText
                            , groupChildElement.HasAttribute("transform") ? Parse.Matrix(groupChildElement.Attributes["transform"].Value, scaleFactor)
                                : new PointF(Convert.ToSingle(groupChildElement.Attributes["x"]?.Value, System.Globalization.CultureInfo.InvariantCulture) * scaleFactor,
                                    Convert.ToSingle(groupChildElement.Attributes["y"]?.Value, System.Globalization.CultureInfo.InvariantCulture) * scaleFactor)
                            , Convert.ToSingle(groupChildElement.Attributes["font-size"]?.Value ?? "12", System.Globalization.CultureInfo.InvariantCulture) * scaleFactor));
                    }
                    if (groupChildElement.Name == "ellipse")
                    {
                        SizeF r;
                        PointF center;
                        Parse.Ellipse(groupChildElement, scaleFactor, out r, out center);
                        group.Elements.Add(new Ellipse(this, group, center, r));
                    }
                    if (groupChildElement.Name == "circle")
                    {
                        SizeF r;
                        PointF center;
                        Parse.Circle(groupChildElement, scaleFactor, out r, out center);
                        group.Elements.Add(new Ellipse(this, group, center, r));
                    }
                }
            }
        }
    }
}
