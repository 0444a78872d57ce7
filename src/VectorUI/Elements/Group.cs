/*
 * Defines a tree of drawable vector shapes: a Group holds child Groups and a list of Element
 * shapes (Rect, Ellipse, Line, Polygon, Polyline, Text), and setting DrawColor, FillColor or Layer
 * on a group pushes the value down through its descendants. Each shape records a bounds rectangle
 * in its constructor, and Group derives its own box lazily from those, caching it in public fields
 * where RectangleF.Empty means not yet computed. Shapes keep their source coordinates and convert
 * them to canvas coordinates on demand through Math.Scale. Every type saves and restores its state
 * through ISerializable under short string keys, so the keys written in each GetObjectData must
 * match the ones read by the paired constructor.
 */
using System;
using System.Drawing;

using System.Collections.Generic;
using Common.Helpers;
using System.Runtime.Serialization;

namespace Common.VectorUI.Elements
{
    /// <summary>
    /// The SerializationInfo constructor and GetObjectData must use the same key names and value
    /// types; a key renamed on one side only makes GetValue throw during deserialization because no
    /// such member is found.
    /// </summary>
    [Serializable]
    public class Group : ISerializable
    {
        #region Variable
        /// <summary>
        /// Raised by NotifyDraw and NotifyPreDraw with this group and the Graphics being drawn on;
        /// both stay null until a handler is attached, and neither is among the serialized values.
        /// </summary>
        public event AfterDrawGroup OnAfterDrawGroup;
        public event BeforeDrawGroup OnBeforeDrawGroup;
        
        /// <summary>
        /// Within this class it is only carried through serialization under the key "Evt"; nothing
        /// here reads its value.
        /// </summary>
        public string EventConnected;
        /// <summary>
        /// Starts true, so a new group is visible until told otherwise.
        /// </summary>
        private bool visible = true;

        /// <summary>
        /// Cached result of ComputeBounds; RectangleF.Empty marks it as not yet computed, so
        /// assigning Empty makes the next Bounds or BoundsF read recompute it from the current
        /// children.
        /// </summary>
        public RectangleF bounds = RectangleF.Empty;
        /// <summary>
        /// Cached box over all Elements, filled by BoundsF under the same Empty-means-unset rule as
        /// bounds.
        /// </summary>
        public RectangleF boundsF = RectangleF.Empty;

        /// <summary>
        /// Defaults to -1 and is not among the serialized values, so a deserialized group reads -1
        /// until Layer is set.
        /// </summary>
        private int layer = -1;

        /// <summary>
        /// Like EventConnected, only stored and serialized here, under "BtnHash".
        /// </summary>
        public string BtnHash;
        #endregion

        #region Serialize
        /// <summary>
        /// Restores a group from the keys written by GetObjectData; the subgroup and element lists
        /// come back as whole objects rebuilt by the serializer through their own constructors.
        /// </summary>
        public Group(SerializationInfo info, StreamingContext ctxt)
        {
            this.bounds = (System.Drawing.RectangleF)info.GetValue("B",
              typeof(System.Drawing.RectangleF));
            this.boundsF = (System.Drawing.RectangleF)info.GetValue("BF",
              typeof(System.Drawing.RectangleF));
            this.SubGroups = (List<Group>)info.GetValue("Ss",
              typeof(List<Group>));
            // The colour fields are assigned directly rather than through DrawColor and FillColor,
            // so no cascade runs over the restored children, which keep the colours they were
            // saved with.
            this.drawColor = (System.Drawing.Color)info.GetValue("Dc",
              typeof(System.Drawing.Color));
            this.Elements = (List<Element>)info.GetValue("Elements",
              typeof(List<Element>));
            this.fillColor = (System.Drawing.Color)info.GetValue("FillColor",
              typeof(System.Drawing.Color));
            this.ID = (string)info.GetValue("ID",
              typeof(string));
            this.IntersectOverride = (bool)info.GetValue("IOvr",
              typeof(bool));
            this.IsBase = (bool)info.GetValue("IsBase",
              typeof(bool));
            this.Visible = (bool)info.GetValue("Visible",
              typeof(bool));
            // Tag is read back as a plain object, so whatever was stored in it must itself have
            // been serializable when saved.
            this.Tag = info.GetValue("Tag", typeof(object));
            this.EventConnected = (string)info.GetValue("Evt", typeof(string));
            this.BtnHash = (string)info.GetValue("BtnHash", typeof(string));

        }

        /// <summary>
        /// Writes through the Bounds and BoundsF getters, so a box that is still unset is computed
        /// and cached before it is stored.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("B", this.Bounds);
            info.AddValue("BF", this.BoundsF);
            info.AddValue("Ss", this.SubGroups);
            info.AddValue("Dc", this.DrawColor);
            info.AddValue("Elements", this.Elements);
            info.AddValue("FillColor", this.FillColor);
            info.AddValue("ID", this.ID);
            info.AddValue("IOvr", this.IntersectOverride);
            info.AddValue("IsBase", this.IsBase);
            info.AddValue("Visible", this.Visible);
            info.AddValue("Tag", this.Tag);
            info.AddValue("Evt", this.EventConnected);
            info.AddValue("BtnHash", this.BtnHash);
        }
        #endregion

        public object Tag { get; set; }

        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
            }
        }


        public bool IsBase { get; set; }
        
        public bool IntersectOverride { get; set; }

        private List<Group> subGroups;

        /// <summary>
        /// The getter creates an empty list on first use, so it never returns null, even after the
        /// setter was given null.
        /// </summary>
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

        private List<Element> elements;

        /// <summary>
        /// Same lazy creation as SubGroups; reading Elements on a fresh group allocates its list.
        /// </summary>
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

        /// <summary>
        /// Computed on first read and then served from the cache; later changes to Elements or
        /// SubGroups are not seen until the bounds field is set back to Empty. If the computed box
        /// is itself Empty, for example when every element is Text, the work is repeated on each
        /// read.
        /// </summary>
        public RectangleF Bounds
        {
            get
            {
                if (bounds == RectangleF.Empty)
                {
                    bounds = ComputeBounds();
                }

                return bounds;
            }
        }
        


        /// <summary>
        /// Builds one box from the children recursively. A group with subgroups takes its box from
        /// them alone and does not read its own Elements; a group without subgroups uses its
        /// elements. Empty boxes never take part, and a group with nothing to combine returns
        /// Empty. Subgroup boxes are recomputed here, not taken from their cached bounds fields.
        /// </summary>
        private RectangleF ComputeBounds()
        {
            RectangleF bounds = RectangleF.Empty;

            

            if (SubGroups.Count == 0)
            {
                for (int i = 0; i < Elements.Count; i++)
                {
                    // Text elements are skipped because their constructor gives them a box
                    // spanning almost the whole float range, which would swallow every other box.
                    if (Elements[i] is Text)
                    {
                        continue;
                    }
                    // Elements whose box is Empty are left out; the first remaining box becomes
                    // the result as is, and each later one is combined with it through
                    // BoundingBox.Bounds.
                    if (Elements[i].bounds != RectangleF.Empty)
                    {
                        if (bounds == RectangleF.Empty)
                        {
                            bounds = Elements[i].bounds;
                        }
                        else
                        {
                            bounds = BoundingBox.Bounds(bounds, Elements[i].bounds);
                        }
                    }
                }
            }
            else
            {
                // Collects each subgroup's freshly computed box and folds them front to back; for
                // example subgroup boxes Empty, A, Empty, B end up as A combined with B.
                List<RectangleF> bbs = new List<RectangleF>();
                foreach (Group sg in SubGroups)
                {
                    bbs.Add(sg.ComputeBounds());
                }
                while (bbs.Count > 0)
                {
                    // An Empty subgroup box joins no union, as in the element branch.
                    if (bounds == RectangleF.Empty)
                    {
                        bounds = bbs[0];
                    }
                    else if (bbs[0] != RectangleF.Empty)
                    {
                        bounds = BoundingBox.Bounds(bounds, bbs[0]);
                    }
                    bbs.RemoveAt(0);
                }
            }

            return bounds;
        }

        
        public RectangleF BoundsF
        {
            get
            {
                // Fills boundsF from every element, Text placeholders included, and fills bounds
                // too if it is still empty.
                if (boundsF == RectangleF.Empty)
                {
                    if (bounds == RectangleF.Empty)
                    {
                        bounds = ComputeBounds();
                    }

                    // The first element's box seeds boundsF unconditionally, even when it is
                    // Empty, and each later box is combined with it; with no elements boundsF
                    // stays Empty and is recomputed on the next read.
                    for (int i = 0; i < Elements.Count; i++)
                    {
                        if (i == 0)
                        {
                            boundsF = Elements[i].bounds;
                        }
                        else
                        {

                            boundsF = BoundingBox.Bounds(boundsF, Elements[i].bounds);
                        }

                    }
                }

                return boundsF;
            }
        }

        private Color drawColor;

        /// <summary>
        /// Setting it recolours the whole subtree: each non-null subgroup gets the same DrawColor,
        /// which recurses, and each non-null element receives it as its Color.
        /// </summary>
        public Color DrawColor
        {
            get
            {
                return drawColor;
            }
            set
            {
                drawColor = value;
                // Reads the subGroups field instead of the property, so a group that has no
                // subgroup list does not get one created just to be recoloured.
                if (subGroups != null)
                {
                    foreach (Group g in subGroups)
                    {
                        if (g != null)
                        {
                            g.DrawColor = value;
                        }
                    }
                }
                foreach (Element e in Elements)
                {
                    if (e != null)
                    {
                        e.Color = value;
                    }
                }
            }
        }
        
        /// <summary>
        /// Setting it stamps the same layer on each subgroup, recursively, and on each element;
        /// there is no null check here, so every entry in both lists must be non-null.
        /// </summary>
        public int Layer
        {
            get
            {
                return layer;
            }
            set
            {
                layer = value;
                foreach (Group g in SubGroups)
                {
                    g.Layer = value;
                }
                foreach (Element e in Elements)
                {
                    e.Layer = value;
                }
            }
        }

        private Color fillColor;

        /// <summary>
        /// Mirrors DrawColor, but writes the value into each element's Fill and recurses through
        /// FillColor.
        /// </summary>
        public Color FillColor
        {
            get
            {
                return fillColor;
            }
            set
            {
                fillColor = value;
                if (subGroups != null)
                {
                    foreach (Group g in subGroups)
                    {
                        if (g != null)
                        {
                            g.FillColor = value;
                        }
                    }
                }

                foreach (Element e in Elements)
                {
                    if (e != null)
                    {
                        e.Fill = value;
                    }
                }
            }
        }

        /// <summary>
        /// Leaves both lists unset; they are created on first access through SubGroups or Elements.
        /// </summary>
        public Group(string ID)
        {
            this.ID = ID;
        }

        public override string ToString()
        {
            // Falls back to " -- " for a group whose ID is null.
            return ID ?? " -- ";
        }

        /// <summary>
        /// Called once the group has been drawn; the null check lets a group with no handlers be
        /// drawn without throwing.
        /// </summary>
        internal void NotifyDraw(Graphics g)
        {
            if (OnAfterDrawGroup != null)
            {
                OnAfterDrawGroup(this, g);
            }
        }

        /// <summary>
        /// Counterpart raised before drawing, through OnBeforeDrawGroup.
        /// </summary>
        internal void NotifyPreDraw(Graphics g)
        {
            if (OnBeforeDrawGroup != null)
            {
                OnBeforeDrawGroup(this, g);
            }
        }

        /// <summary>
        /// Returns a new GroupComparer on every read; it orders groups by ID.
        /// </summary>
        public static GroupComparer Comparer
        {
            get { return new GroupComparer(); }
        }


        /// <summary>
        /// Appends a Text element with ID "usertext", the given colour as both fill and stroke and
        /// a stroke width of 0.75. The cached boxes are not reset, and ComputeBounds skips Text in
        /// any case.
        /// </summary>
        public void AddText(VectorGraphic parent, string text, PointF location, float fontSize, Color color)
        {
            this.Elements.Add(new Text(parent, "usertext", text, location, fontSize, color, color, 0.75f));
        }
    }

    /// <summary>
    /// Rectangle shape that also carries a VectorMatrix; its box is the raw rectangle, with the
    /// matrix not applied.
    /// </summary>
    [Serializable]
    public class Rect : Element, ISerializable
    {

        private RectangleF rectangle;

        /// <summary>
        /// The base constructor restores the Element state first, then the rectangle and matrix
        /// written by GetObjectData are read.
        /// </summary>
        public Rect(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
        {
            this.rectangle = (System.Drawing.RectangleF)info.GetValue("Rectangle",
              typeof(System.Drawing.RectangleF));

            Matrix = (VectorMatrix)info.GetValue("Matrix", typeof(VectorMatrix));
            
        }

        
        /// <summary>
        /// Calls the base version first so Element's keys are written alongside "Rectangle" and
        /// "Matrix".
        /// </summary>
        public new void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            base.GetObjectData(info, ctxt);

            info.AddValue("Rectangle", this.Rectangle);
            info.AddValue("Matrix", this.Matrix);
            
        }


        public RectangleF Rectangle
        {
            get
            {
                return rectangle;
            }

            set
            {
                rectangle = value;
            }
        }

        public VectorMatrix Matrix { get; set; }

        public Rect(VectorGraphic graphic, string ID, RectangleF rectangle, Color Fill, Color Stroke, float strokeWidth, VectorMatrix matrix)
            : base(graphic, ID, Fill, Stroke, strokeWidth)
        {
            this.Rectangle = rectangle;
            this.Matrix = matrix;
            // The box is set once here from the rectangle; assigning Rectangle later leaves it
            // unchanged.
            this.bounds = rectangle;
        }

        /// <summary>
        /// Builds a new list on each read with the corners top-left, top-right, bottom-right,
        /// bottom-left; with y growing downward on screen that runs clockwise.
        /// </summary>
        public List<PointF> Points
        {
            get
            {
                return new List<PointF>(new PointF[] {
                new PointF(Rectangle.Left, Rectangle.Top),
                new PointF(Rectangle.Right, Rectangle.Top),
                new PointF(Rectangle.Right, Rectangle.Bottom),
                new PointF(Rectangle.Left, Rectangle.Bottom)
                


            });
            }
        }

        public override string ToString()
        {
            return "Rect";
        }

        /// <summary>
        /// Maps the top-left and bottom-right corners to canvas coordinates and rebuilds the
        /// rectangle from them, so the size becomes the original size times scale: X from 10 to 30
        /// at scale 2 gives a width of 40.
        /// </summary>
        internal RectangleF Scaled(float scale)
        {
            PointF a = Math.Scale(Graphic, new PointF(Rectangle.X, Rectangle.Y), scale);
            PointF b = Math.Scale(Graphic, new PointF(Rectangle.Right, Rectangle.Bottom), scale);
            return new RectangleF(a.X, a.Y, b.X - a.X, b.Y - a.Y);
        }
    }
    /// <summary>
    /// Ellipse stored by its top-left Location and Size rather than by centre and radii;
    /// Parse.Ellipse and Parse.Circle produce values in that form.
    /// </summary>
    [Serializable]
    public class Ellipse : Element, ISerializable
    {
        public Ellipse(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
        {
            this.Location = (System.Drawing.PointF)info.GetValue("Location",
               typeof(System.Drawing.PointF));
            this.Size = (System.Drawing.SizeF)info.GetValue("Size",
             typeof(System.Drawing.SizeF));
        }

        public new void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            base.GetObjectData(info, ctxt);
            info.AddValue("Location", this.Location);
            info.AddValue("Size", this.Size);
        }
        
        public PointF Location { get; set; }

        public SizeF Size { get; set; }

        public Ellipse(VectorGraphic graphic, string ID, PointF Location, SizeF Size, Color fill, Color stroke, float strokeWidth) :
            base(graphic, ID, fill, stroke, strokeWidth)
        {
            this.Size = Size;
            this.Location = Location;
            // The box is the rectangle the ellipse is inscribed in, fixed at construction.
            this.bounds = new RectangleF(Location, Size);
        }
    }
    [Serializable]
    public class Line : Element, ISerializable
    {
        public Line(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
        {
            this.A = (System.Drawing.PointF)info.GetValue("A",
               typeof(System.Drawing.PointF));
            this.B = (System.Drawing.PointF)info.GetValue("B",
               typeof(System.Drawing.PointF));
        }

        public new void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            base.GetObjectData(info, ctxt);
            info.AddValue("A", this.A);
            info.AddValue("B", this.B);
        }

        private PointF a;

        public PointF A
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

        private PointF b;

        public PointF B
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

        /// <summary>
        /// Unlike the other element constructors, stroke comes before strokeWidth and fill comes
        /// last; Color is then assigned the stroke explicitly.
        /// </summary>
        public Line(VectorGraphic graphic, string ID, PointF A, PointF B, Color stroke, float strokeWidth, Color fill) :
            base(graphic, ID, fill, stroke, strokeWidth)
        {
            this.A = A;
            this.B = B;
            this.Color = stroke;
            // Box taken from the two end points when the line is built; moving A or B later does
            // not change it.
            this.bounds = BoundingBox.Bounds(A, B);
        }

        public override string ToString()
        {
            return "Line";
        }

        /// <summary>
        /// Each end point is mapped on its own, giving a fresh canvas point from the graphic's
        /// current zoom on every call.
        /// </summary>
        internal PointF ScaledA(float scale)
        {
            return Math.Scale(Graphic, A, scale);
        }

        internal PointF ScaledB(float scale)
        {
            return Math.Scale(Graphic, B, scale);
        }
    }
    /// <summary>
    /// Closed shape through Points. The list passed in is kept as the same reference, so later
    /// edits to it show up in the shape but not in its box, which is fixed at construction.
    /// </summary>
    [Serializable]
    public class Polygon : Element, ISerializable
    {

        public Polygon(SerializationInfo info, StreamingContext ctxt):base(info, ctxt)
        {
            this.points = (System.Collections.Generic.List<System.Drawing.PointF>)info.GetValue("Points",
               typeof(System.Collections.Generic.List<System.Drawing.PointF>));
        }

        public new void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            base.GetObjectData(info, ctxt);
            info.AddValue("Points", this.points);
        }
        
        private List<PointF> points;
        public List<PointF> Points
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

        public Polygon(VectorGraphic graphic, string ID, List<PointF> Points, Color Fill, Color Stroke, float strokeWidth)
            : base(graphic, ID, Fill, Stroke, strokeWidth)
        {
            this.Points = Points;
            this.bounds = BoundingBox.Bounds(Points.ToArray());
        }

        public override string ToString()
        {
            return "Polygon";
        }

        /// <summary>
        /// Returns a new array of canvas points, one per stored point and in the same order.
        /// </summary>
        internal PointF[] ScaledPoints(float scale)
        {
            PointF[] a = new PointF[Points.Count];
            for (int i = 0; i < Points.Count; i++)
            {
                a[i] = Math.Scale(Graphic, Points[i], scale);
            }
            return a;
        }
    }
    /// <summary>
    /// Open path through Points, stored and scaled the same way as Polygon, with Color assigned the
    /// stroke after the base constructor.
    /// </summary>
    [Serializable]
    public class Polyline : Element, ISerializable
    {

        public Polyline(SerializationInfo info, StreamingContext ctxt): base(info, ctxt)
        {
            this.points = (System.Collections.Generic.List<System.Drawing.PointF>)info.GetValue("Points",
               typeof(System.Collections.Generic.List<System.Drawing.PointF>));
        }

        public new void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            base.GetObjectData(info, ctxt);
            info.AddValue("Points", this.points);
        }
        private List<PointF> points;
        public List<PointF> Points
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

        public Polyline(VectorGraphic graphic, string ID, List<PointF> points, Color fill, Color stroke, float strokeWidth) :
            base(graphic, ID, fill, stroke, strokeWidth)
        {
            this.Points = points;
            this.Color = stroke;
            this.bounds = BoundingBox.Bounds(points.ToArray());
        }

        public override string ToString()
        {
            return "Polyline";
        }

        internal PointF[] ScaledPoints(float scale)
        {
            PointF[] a = new PointF[Points.Count];
            for (int i = 0; i < Points.Count; i++)
            {
                a[i] = Math.Scale(Graphic, Points[i], scale);
            }
            return a;
        }
    }
    /// <summary>
    /// Text label with a string value, a position and a font size.
    /// </summary>
    [Serializable]
    public class Text : Element, ISerializable
    {
        public Text(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
        {
            this.value = (string)info.GetValue("Value", typeof(string));
            this.size = (float)info.GetValue("Size",
               typeof(float));
            this.location = (System.Drawing.PointF)info.GetValue("Location",
               typeof(System.Drawing.PointF));
        }

        public new void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            base.GetObjectData(info, ctxt);
            info.AddValue("Location", this.Location);
            info.AddValue("Size", this.Size);
            info.AddValue("Value", this.Value);
        }
        
        private string value;

        public string Value
        {
            get
            {
                return value;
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

        public Text(VectorGraphic graphic, string ID, string value, PointF location, float size, Color fill, Color stroke, float strokeWidth) :
            base(graphic, ID, fill, stroke, strokeWidth)
        {
            this.Value = value;
            this.Location = location;
            this.Size = size;
            // Gives the text a box from MinValue/2 to about MaxValue/2 on both axes, covering
            // almost the whole plane; Group.ComputeBounds skips Text for that reason, while
            // BoundsF takes it in.
            this.bounds = new RectangleF(
                Single.MinValue / 2,
                Single.MinValue / 2, 
                Single.MaxValue,
                Single.MaxValue);
        }

        /// <summary>
        /// Scaled font size, never below 1: size 4 at scale 0.1 gives 0.4, which is raised to 1.
        /// </summary>
        internal float ScaleSize(float scale)
        {
            return System.Math.Max(1, size * scale);
        }

        internal PointF ScaleLocation(float scale)
        {
            return Math.Scale(Graphic, Location, scale);
        }
    }

    public class GroupComparer : System.Collections.Generic.IComparer<Group>
    {
        #region Variable
        #endregion

        #region Method
        /// <summary>
        /// Orders by ID with string.Compare, which is culture-sensitive and puts a null ID before
        /// any other; x and y themselves must not be null.
        /// </summary>
        public int Compare(Group x, Group y)
        {
            return string.Compare(x.ID, y.ID);
        }
        #endregion
        #region New
        #endregion

    }
}
