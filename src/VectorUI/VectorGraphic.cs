/*
 * Builds an in-memory vector drawing from SVG XML. Each top-level g element becomes a Group, and
 * ParseGroup recurses into nested groups, turning line, polyline, polygon, text, rect, circle and
 * ellipse elements into Element objects. Coordinates are scaled by the given factor and shifted by
 * the stored offset. Later calls reorder, hide, cull or merge groups by ID, and the order of
 * Groups is the order in which Render draws them. VectorMatrix holds a six-value affine transform
 * used by rectangles.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Common.VectorUI.Elements;
using System.Xml;
using System.Runtime.Serialization;

namespace Common.VectorUI
{
    [Serializable()]
    public class VectorGraphic : ISerializable
    {
        private Rectangle bounds = new Rectangle();
        private PointF zoomPoint;
        /// <summary>
        /// Added to every parsed coordinate. Only the two-float constructor sets it, so it is empty
        /// for graphics parsed by the XML constructors, but it applies to later Append calls.
        /// </summary>
        private PointF offset = PointF.Empty;

        private int canvasHalfWidth;
        private int canvasHalfHeight;
        private List<Group> groups;


        public bool StaticOnly { get; set; }

        /// <summary>
        /// Read by Render when IsGroupSelective is set, to choose between base and non-base groups;
        /// IsBase is set by PreComputeBase.
        /// </summary>
        public bool BaseOnly { get; set; }

        public bool IsGroupSelective {get;set;}

        /// <summary>
        /// Defaults to true, which makes Render draw text in gray.
        /// </summary>
        public bool OverrideColor = true;

        #region properties

        public Rectangle Bounds
        {
            get { return bounds; }
            set { bounds = value; }
        }

        public PointF ZoomPoint
        {
            get { return zoomPoint; }
            set { zoomPoint = value; }
        }

        public int CanvasHalfWidth
        {
            get { return canvasHalfWidth; }
            set { canvasHalfWidth = value; }
        }

        public int CanvasHalfHeight
        {
            get { return canvasHalfHeight; }
            set { canvasHalfHeight = value; }
        }

        /// <summary>
        /// Created on first read, so the getter never returns null unless null is assigned through
        /// the setter.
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
            set { groups = value; }
        }
        #endregion

        #region ctor

        /// <summary>
        /// NameClean must be set in every constructor, because ParseFromRoot calls it for top-level
        /// group IDs.
        /// </summary>
        public VectorGraphic()
        {
            NameClean = new CustomClean(Parse.CleanID);
        }

        /// <summary>
        /// Sets only the offset; groups are added later through Append, which then applies it.
        /// </summary>
        public VectorGraphic(float offsetX, float offsetY)
        {
            NameClean = new CustomClean(Parse.CleanID);
            InitialTranslate = true;
            offset = new PointF(offsetX, offsetY);
        }

        /// <summary>
        /// Parsing happens only when the document has exactly one svg element; otherwise the
        /// graphic starts empty.
        /// </summary>
        public VectorGraphic(XmlDocument xmlData, float scaleFactor)
        {
            NameClean = new CustomClean(Parse.CleanID);
            // GetElementsByTagName matches svg elements at any depth, so a nested svg element also
            // counts and prevents parsing.
            XmlNodeList root = xmlData.GetElementsByTagName("svg");
            if (root.Count == 1)
            {
                ParseFromRoot(root[0], scaleFactor);
            }
        }

        private float fontFudge = (1f);
        /// <summary>
        /// FontFudge is assigned before parsing because ParseGroup multiplies each text font-size
        /// by it.
        /// </summary>
        public VectorGraphic(XmlDocument xmlData, float scaleFactor, float fontFudge)
        {
            FontFudge = fontFudge;

            NameClean = new CustomClean(Parse.CleanID);
            XmlNodeList root = xmlData.GetElementsByTagName("svg");
            if (root.Count == 1)
            {
                ParseFromRoot(root[0], scaleFactor);
            }
        }

        #endregion

        /// <summary>
        /// Adds the groups of another SVG document after the existing ones, using the current
        /// offset; bounds are replaced if the new root has width and height.
        /// </summary>
        public void Append(XmlDocument xmlData, float scaleFactor)
        {
            XmlNodeList root = xmlData.GetElementsByTagName("svg");
            if (root.Count == 1)
            {
                ParseFromRoot(root[0], scaleFactor);
            }
        }

        private void ParseFromRoot(XmlNode svgRoot, float scaleFactor)
        {
            //	Get bounds; a root without width and height keeps the bounds it had
            if (svgRoot.Attributes["width"] != null && svgRoot.Attributes["height"] != null)
            {
                bounds = new Rectangle(new Point(0, 0), new Size(Parse.ToPixelSize(svgRoot.Attributes["width"].Value), Parse.ToPixelSize(svgRoot.Attributes["height"].Value)));
            }

            //	Parse groups
            foreach (XmlNode node in svgRoot.ChildNodes)
            {
                // Only g children of the root are read; shapes placed directly under the root are
                // ignored.
                if (node.Name == "g")
                {
                    XmlElement e = node as XmlElement;
                    // Any exception while parsing a group, such as a missing required attribute or
                    // a bad number, drops that whole group, since the group is added only after
                    // ParseGroup returns.
                    try
                    {
                        string id = string.Empty;
                        if (e.HasAttribute("id"))
                        {
                            // Top-level IDs go through the replaceable NameClean delegate, while
                            // nested group IDs use Parse.CleanID directly and element IDs are kept
                            // raw.
                            id = NameClean(node.Attributes["id"].Value);
                        }
                        Group newGroup = new Group(id);
                        ParseGroup(node, newGroup, scaleFactor);
                        Groups.Add(newGroup);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Only the matrix(...) form is read; any other transform, such as rotate, yields the
        /// identity.
        /// </summary>
        private VectorMatrix ParseTransform(string value)
        {
            VectorMatrix m = new VectorMatrix(1, 0, 0, 1, 0, 0);
            if (value.StartsWith("matrix"))
            {
                // Strips the leading "matrix(" and the trailing parenthesis: "matrix(1 0 0 1 5 5)"
                // gives "1 0 0 1 5 5", which is split on commas or spaces into six numbers; fewer
                // than six throw.
                string mvalue = value.Substring(7, value.Length - 8);
                string[] elements = mvalue.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);

                m = new VectorMatrix(
                    float.Parse(elements[0], System.Globalization.CultureInfo.InvariantCulture),
                    float.Parse(elements[1], System.Globalization.CultureInfo.InvariantCulture),
                    float.Parse(elements[2], System.Globalization.CultureInfo.InvariantCulture),
                    float.Parse(elements[3], System.Globalization.CultureInfo.InvariantCulture),
                    float.Parse(elements[4], System.Globalization.CultureInfo.InvariantCulture),
                    float.Parse(elements[5], System.Globalization.CultureInfo.InvariantCulture));
            }
            return m;
        }

        /// <summary>
        /// Each child element is matched by tag name, and isProcessed makes the first matching
        /// branch the only one; unknown tags and non-element nodes are skipped, and nested g
        /// elements recurse into a subgroup.
        /// </summary>
        private void ParseGroup(XmlNode groupNode, Group group, float scaleFactor)
        {
            XmlNodeList nodes = groupNode.ChildNodes;
            foreach (XmlNode curNode in nodes)
            {
                if (!(curNode is XmlElement))
                {
                    continue;
                }
                XmlElement e = (XmlElement)curNode;
                bool isProcessed = false;
                //	Group
                if (e.Name == "g")
                {
                    string id = string.Empty;
                    if (e.HasAttribute("id"))
                    {
                        id = Parse.CleanID(e.Attributes["id"].Value);
                    }
                    Group g = new Group(id);
                    ParseGroup(e, g, scaleFactor);
                    group.SubGroups.Add(g);
                    isProcessed = true;
                }
                //	End Group
                string elementID = string.Empty;
                if (e.HasAttribute("id"))
                {
                    elementID = e.Attributes["id"].Value;
                }


                //	Line element
                if (!isProcessed && e.Name == "line")
                {
                    // Each coordinate is scaled and then offset: x1=10, scale 2 and offset.X 5
                    // give 25. A missing coordinate attribute throws and aborts the enclosing
                    // top-level group.
                    float x1 = Convert.ToSingle(e.Attributes["x1"].Value, System.Globalization.CultureInfo.InvariantCulture) * scaleFactor + offset.X;
                    float x2 = Convert.ToSingle(e.Attributes["x2"].Value, System.Globalization.CultureInfo.InvariantCulture) * scaleFactor + offset.X;
                    float y1 = Convert.ToSingle(e.Attributes["y1"].Value, System.Globalization.CultureInfo.InvariantCulture) * scaleFactor + offset.Y;
                    float y2 = Convert.ToSingle(e.Attributes["y2"].Value, System.Globalization.CultureInfo.InvariantCulture) * scaleFactor + offset.Y;
                    Color strokeColor = Color.Transparent;
                    if (e.HasAttribute("stroke"))
                    {
                        strokeColor = Parse.Color(e.Attributes["stroke"].Value);
                    }
                    // The default stroke width of 0.75 is not multiplied by scaleFactor, while an
                    // explicit stroke-width is.
                    float strokeWidth = 0.75f;
                    if (e.HasAttribute("stroke-width"))
                    {
                        strokeWidth = Convert.ToSingle(e.Attributes["stroke-width"].Value, System.Globalization.CultureInfo.InvariantCulture) * scaleFactor;
                    }
		    group.Elements.Add(new Line(this, elementID, new PointF(x1, y1), new PointF(x2, y2), strokeColor, strokeWidth, strokeColor));
		    isProcessed = true;
                }
                //	End line element
                //	Polyline
                if (!isProcessed && e.Name == "polyline")
                {

                    Color strokeColor = Color.Transparent;
                    if (e.HasAttribute("stroke"))
                    {
                        strokeColor = Parse.Color(e.Attributes["stroke"].Value);
                    }

                    float strokeWidth = 0.75f;
                    if (e.HasAttribute("stroke-width"))
                    {
                        strokeWidth = Convert.ToSingle(e.Attributes["stroke-width"].Value, System.Globalization.CultureInfo.InvariantCulture) * scaleFactor;
                    }
                    // A polyline with a fill other than none is stored as a Polygon, so Render
                    // fills it; otherwise it becomes an unfilled Polyline.
                    if (e.HasAttribute("fill") && e.Attributes["fill"].Value != "none")
                    {
                        Color fillColor = Parse.Color(e.Attributes["fill"].Value);
                        group.Elements.Add(new Polygon(this, elementID, Parse.Points(e.Attributes["points"].Value, scaleFactor, offset), fillColor, strokeColor, strokeWidth));
                    }
                    else
                    {
                        group.Elements.Add(new Polyline(this, elementID, Parse.Points(e.Attributes["points"].Value, scaleFactor, offset), Color.Transparent, strokeColor, strokeWidth));
                    }
                    isProcessed = true;
                }
                //	End polyline
                //	Polygon
                if (!isProcessed && e.Name == "polygon")
                {
                    // Polygons, rects, circles and ellipses default to a black fill and a
                    // transparent stroke when the attributes are absent.
                    Color fillColor = Color.Black;
                    if (e.HasAttribute("fill"))
                    {
                        fillColor = Parse.Color(e.Attributes["fill"].Value);
                    }

                    Color strokeColor = Color.Transparent;
                    if (e.HasAttribute("stroke"))
                    {
                        strokeColor = Parse.Color(e.Attributes["stroke"].Value);
                    }

                    float strokeWidth = 0.75f;
                    if (e.HasAttribute("stroke-width"))
                    {
                        strokeWidth = Convert.ToSingle(e.Attributes["stroke-width"].Value, System.Globalization.CultureInfo.InvariantCulture) * scaleFactor;
                    }

                    group.Elements.Add(new Polygon(this, elementID, Parse.Points(e.Attributes["points"].Value, scaleFactor, offset), fillColor, strokeColor, strokeWidth));
                    isProcessed = true;
                }
                //	End Polygon
                //	Text
                if (!isProcessed && e.Name == "text")
                {
                    Color strokeColor = Color.Transparent;
                    if (e.HasAttribute("stroke"))
                    {
                        strokeColor = Parse.Color(e.Attributes["stroke"].Value);
                    }

                    float strokeWidth = 0.75f;
                    if (e.HasAttribute("stroke-width"))
                    {
                        strokeWidth = Convert.ToSingle(e.Attributes["stroke-width"].Value, System.Globalization.CultureInfo.InvariantCulture) * scaleFactor;
                    }

                    // The 12-point default is used as is; only an explicit font-size is scaled and
                    // multiplied by FontFudge.
                    float fontSize = 12.0f;
                    if (e.HasAttribute("font-size"))
                    {
                        fontSize = Convert.ToSingle(e.Attributes["font-size"].Value, System.Globalization.CultureInfo.InvariantCulture) * scaleFactor * fontFudge;
                    }

                    // With a transform attribute, the position comes from Parse.Matrix; otherwise
                    // it comes from the x and y read by Parse.Rect. The fill is always black, and
                    // Render may gray it.
                    Text t = new Text(this, elementID, e.InnerText,
                        e.HasAttribute("transform") ? Parse.Matrix(e.Attributes["transform"].Value, scaleFactor, offset) : Parse.Rect(e, scaleFactor, offset).Location, fontSize,
                        Color.Black, strokeColor, strokeWidth);
                    group.Elements.Add(t);
                    isProcessed = true;
                }
                //	End Text
                //	Rect
                if (!isProcessed && e.Name == "rect")
                {
                    Color fillColor = Color.Black;
                    if (e.HasAttribute("fill"))
                    {
                        fillColor = Parse.Color(e.Attributes["fill"].Value);
                    }

                    // Only matrix transforms are kept; Render uses just their rotation part.
                    VectorMatrix m = VectorMatrix.Identity;
                    if (e.HasAttribute("transform"))
                    {
                        m = ParseTransform(e.Attributes["transform"].Value.Trim());
                    }

                    Color strokeColor = Color.Transparent;
                    if (e.HasAttribute("stroke"))
                    {
                        strokeColor = Parse.Color(e.Attributes["stroke"].Value);
                    }

                    float strokeWidth = 0.75f;
                    if (e.HasAttribute("stroke-width"))
                    {
                        strokeWidth = Convert.ToSingle(e.Attributes["stroke-width"].Value, System.Globalization.CultureInfo.InvariantCulture) * scaleFactor;
                    }
                    group.Elements.Add(new Rect(this, elementID, Parse.Rect(e, scaleFactor, offset), fillColor, strokeColor, strokeWidth, m));
                    isProcessed = true;
                }
                //	End Rect
                //	Circle
                if (!isProcessed && e.Name == "circle")
                {
                    Color argb = Color.Black;
                    if (e.HasAttribute("fill"))
                    {
                        argb = Parse.Color(e.Attributes["fill"].Value);
                    }

                    Color borderArgb = Color.Transparent;
                    if (e.HasAttribute("stroke"))
                    {
                        borderArgb = Parse.Color(e.Attributes["stroke"].Value);
                    }

                    float borderSize = 0.75f;
                    if (e.HasAttribute("stroke-width"))
                    {
                        borderSize = Convert.ToSingle(e.Attributes["stroke-width"].Value, System.Globalization.CultureInfo.InvariantCulture) * scaleFactor;
                    }
                    SizeF size;
                    PointF location;
                    // Parse.Circle receives no offset, so the offset is added here; the ellipse
                    // branch below does the same.
                    Parse.Circle(e, scaleFactor, out size, out location);
                    location.X += offset.X;
                    location.Y += offset.Y;
                    group.Elements.Add(new Ellipse(this, elementID, location, size, argb, borderArgb, borderSize));
                    isProcessed = true;
                }
                //	End Circle
                //	Ellipse
                if (!isProcessed && e.Name == "ellipse")
                {
                    Color argb = Color.Black;
                    if (e.HasAttribute("fill"))
                    {
                        argb = Parse.Color(e.Attributes["fill"].Value);
                    }

                    Color borderArgb = Color.Transparent;
                    if (e.HasAttribute("stroke"))
                    {
                        borderArgb = Parse.Color(e.Attributes["stroke"].Value);
                    }

                    float borderSize = 0.75f;
                    if (e.HasAttribute("stroke-width"))
                    {
                        borderSize = Convert.ToSingle(e.Attributes["stroke-width"].Value, System.Globalization.CultureInfo.InvariantCulture) * scaleFactor;
                    }
                    SizeF size;
                    PointF location;
                    Parse.Ellipse(e, scaleFactor, out size, out location);
                    location.X += offset.X;
                    location.Y += offset.Y;

                    group.Elements.Add(new Ellipse(this, elementID, location, size, argb, borderArgb, borderSize));
                    isProcessed = true;
                }
                //	End Ellipse
            }
        }

        /// <summary>
        /// In every top-level group whose ID equals groupID exactly, keeps only the elements whose
        /// ID is elementID and removes the rest; subgroups are untouched.
        /// </summary>
        public void CullElements(string groupID, string elementID)
        {
            var grps = Groups.FindAll(delegate(Group g)
            {
                return groupID == g.ID;
            });

            foreach (Group grp in grps)
            {
                grp.Elements.RemoveAll(delegate(Element e)
                {
                    return e.ID != elementID;
                });
            }
        }

        public void RemoveGroup(string ID)
        {
            // Removes every top-level group whose ID begins with the given text, so
            // RemoveGroup("A") also removes A1 and AB.
            Groups.RemoveAll(delegate(Group g) { return g.ID.StartsWith(ID); });
        }
        public void Hide(string ID)
        {
            foreach (Group g in Groups)
            {
                Hide(g, ID);
            }
        }
        /// <summary>
        /// Hides every group in the tree whose ID begins with ID and keeps searching below it;
        /// nothing is removed.
        /// </summary>
        public void Hide(Group parent, string ID)
        {
            if (parent.ID.StartsWith(ID))
            {
                parent.Visible = false;
            }
            foreach (Group g in parent.SubGroups)
            {
                Hide(g, ID);
            }
        }

        /// <summary>
        /// Returns the first top-level group whose ID begins with ID, or null.
        /// </summary>
        public Group GetRootGroup(string ID)
        {
            return Groups.Find(delegate(Group g) { return g.ID.StartsWith(ID); });
        }

        /// <summary>
        /// Moves the other graphic's groups into this one by reference. Each element's Graphic is
        /// re-pointed here first, and the groups then go after the existing ones while still being
        /// listed in toMerge.
        /// </summary>
        public void Append(VectorGraphic toMerge)
        {
            foreach (Group g in toMerge.Groups)
            {
                SetGraphic(g);
            }
            Groups.AddRange(toMerge.Groups);
        }

        /// <summary>
        /// Recurses through nested groups so that elements at every depth point back to this
        /// graphic.
        /// </summary>
        private void SetGraphic(Group group)
        {
            foreach (Group g in group.SubGroups)
            {
                SetGraphic(g);
            }
            foreach (Element e in group.Elements)
            {
                e.Graphic = this;
            }
        }

        /// <summary>
        /// Takes effect only on text parsed after it is set.
        /// </summary>
        public float FontFudge { get { return fontFudge; } set { fontFudge = value; } }

        /// <summary>
        /// Called on each top-level group ID during parsing; replacing it before Append changes how
        /// later IDs are cleaned.
        /// </summary>
        public CustomClean NameClean;

        private bool InitialTranslate = false;

        /// <summary>
        /// Added back after Render's height-based shift, so positive values move text down, and
        /// TextNudgeX likewise moves it right.
        /// </summary>
        public float TextNudgeY
        {
            get { return textNudgeY; }
            set { textNudgeY = value; }
        }

        public float TextNudgeX
        {
            get { return textNudgeX; }
            set { textNudgeX = value; }
        }

        #region ISerializable Members

        float textNudgeY;
        float textNudgeX;

        /// <summary>
        /// Rebuilds the graphic from serialized data. NameClean is recreated because GetObjectData
        /// does not write it, and StaticOnly, BaseOnly, the font fudge and the canvas sizes are not
        /// written either, so they return at their defaults.
        /// </summary>
        public VectorGraphic(SerializationInfo info, StreamingContext ctxt)
        {
            NameClean = new CustomClean(Parse.CleanID);
            //Get the values from info and assign them to the appropriate properties
            this.Bounds = (Rectangle)info.GetValue("Bounds", typeof(Rectangle));
            this.Groups = (List<Group>)info.GetValue("Groups", typeof(List<Group>));
            this.IsGroupSelective = (bool)info.GetValue("IsGroupSelective", typeof(bool));
            this.offset = (PointF)info.GetValue("offset", typeof(PointF));
            this.OverrideColor = (bool)info.GetValue("OverrideColor", typeof(bool));
            this.textNudgeX = (float)info.GetValue("textNudgeX", typeof(float));
            this.textNudgeY = (float)info.GetValue("textNudgeY", typeof(float));
            this.zoomPoint = (PointF)info.GetValue("zoomPoint", typeof(PointF));
        }

        /// <summary>
        /// Writes the same eight keys that the deserializing constructor reads; adding a field
        /// needs a matching entry in both.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("Bounds", this.Bounds);
            info.AddValue("Groups", this.Groups);
            info.AddValue("IsGroupSelective", this.IsGroupSelective);
            info.AddValue("offset", this.offset);
            info.AddValue("OverrideColor", this.OverrideColor);
            info.AddValue("textNudgeX", this.textNudgeX);
            info.AddValue("textNudgeY", this.textNudgeY);
            info.AddValue("zoomPoint", this.zoomPoint);
        }

        #endregion

        #region Group
        /// <summary>
        /// Looks up top-level groups by exact ID, unlike the prefix matching of GetRootGroup, and
        /// returns null when none match.
        /// </summary>
        public Group this[string index]
        {
            get
            {
                Group ret = null;
                foreach (Group g in Groups)
                {
                    if (g.ID == index)
                    {
                        ret = g;
                        break;
                    }
                }
                return ret;
            }
        }
        #endregion

        /// <summary>
        /// Moves groups whose ID starts with BUTTON to the end, keeping their order, so Render
        /// draws them last. Decrementing cnt stops moved groups from being seen again, and i--
        /// rechecks the slot filled by the shift: [BUTTON1, A, BUTTON2] becomes [A, BUTTON1,
        /// BUTTON2].
        /// </summary>
        public void SinkButtons()
        {
            int cnt = Groups.Count;
            for (int i = 0; i < cnt; i++)
            {
                if (Groups[i].ID.StartsWith("BUTTON"))
                {
                    Group tmp = Groups[i];
                    Groups.RemoveAt(i);
                    Groups.Add(tmp);
                    cnt--;
                    i--;
                }
            }
        }
        /// <summary>
        /// Flags BASE and COLORCODE top-level groups so that Render's BaseOnly mode can tell them
        /// apart; it must run before selective rendering for IsBase to be set.
        /// </summary>
        public void PreComputeBase()
        {
            foreach (Group g in Groups)
            {
                if (g.ID.StartsWith("BASE") || g.ID.StartsWith("COLORCODE"))
                {
                    g.IsBase = true;
                }
            }
        }
        /// <summary>
        /// Three passes each move matching groups to the front, so the final order is BASE groups,
        /// then COLORCODE, then STATIC, then the rest, and the front groups are drawn beneath later
        /// ones. No index adjustment is needed, because Insert(0) shifts already checked items into
        /// slot i. Within one pass the matched groups end up reversed: [S1, S2] becomes [S2, S1].
        /// </summary>
        public void RaiseBaseStatic()
        {
            int cnt = Groups.Count;
            for (int i = 0; i < cnt; i++)
            {
                if (Groups[i].ID.StartsWith("STATIC"))
                {
                    Group tmp = Groups[i];
                    Groups.RemoveAt(i);
                    Groups.Insert(0, tmp);
                }
            }

            cnt = Groups.Count;
            for (int i = 0; i < cnt; i++)
            {
                if (Groups[i].ID.StartsWith("COLORCODE"))
                {
                    Group tmp = Groups[i];
                    Groups.RemoveAt(i);
                    Groups.Insert(0, tmp);
                }
            }

            cnt = Groups.Count;
            for (int i = 0; i < cnt; i++)
            {
                if (Groups[i].ID.StartsWith("BASE"))
                {
                    Group tmp = Groups[i];
                    Groups.RemoveAt(i);
                    Groups.Insert(0, tmp);
                }
            }
        }
    }

    /// <summary>
    /// Affine transform in the same order as the GDI+ Matrix constructor (m11, m12, m21, m22, dx,
    /// dy), with exact field-by-field float equality.
    /// </summary>
    [Serializable]
    public struct VectorMatrix
    {
        public float a;
        public float b;
        public float c;
        public float d;
        public float e;
        public float f;

        /// <summary>
        /// Built fresh on each read; Render compares a rectangle's matrix against it to decide
        /// whether to rotate.
        /// </summary>
        public static VectorMatrix Identity
        {
            get
            {
                return new VectorMatrix(1, 0, 0, 1, 0, 0);
            }
        }

        /// <summary>
        /// Creates a new GDI+ Matrix, which is disposable and owned by the caller.
        /// </summary>
        public static explicit operator System.Drawing.Drawing2D.Matrix(VectorMatrix m)
        {
            return new System.Drawing.Drawing2D.Matrix(m.a, m.b, m.c, m.d, m.e, m.f);
        }

        public VectorMatrix(float a, float b, float c, float d, float e, float f)
        {
            this.a = a;
            this.b = b;
            this.c = c;
            this.d = d;
            this.e = e;
            this.f = f;
        }

        /// <summary>
        /// Both operators use the static field comparison, so NaN in any field makes a matrix
        /// unequal to itself.
        /// </summary>
        public static bool operator ==(VectorMatrix x, VectorMatrix y)
        {
            return Equals(x, y);
        }

        /// <summary>
        /// XOR of the six field hashes, so equal matrices hash equally.
        /// </summary>
        public override int GetHashCode()
        {
            return a.GetHashCode()
                   ^ b.GetHashCode()
                   ^ c.GetHashCode()
                   ^ d.GetHashCode()
                   ^ e.GetHashCode()
                   ^ f.GetHashCode();
        }

        /// <summary>
        /// Unboxes obj directly, so passing null or anything other than a VectorMatrix throws
        /// rather than returning false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(this, (VectorMatrix)obj);
        }

        static bool Equals(VectorMatrix x, VectorMatrix y)
        {
            bool ret = false;
            if (x.a == y.a &&
                x.b == y.b &&
                x.c == y.c &&
                x.d == y.d &&
                x.e == y.e &&
                x.f == y.f)
            {
                ret = true;
            }
            return ret;
        }

        public static bool operator !=(VectorMatrix x, VectorMatrix y)
        {
            return !Equals(x, y);
        }
    }

}
