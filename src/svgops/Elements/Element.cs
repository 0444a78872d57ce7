using System.Drawing;
using System.Drawing.Drawing2D;
using Common.UI;

namespace Common.svgops.Elements
{
	/// <summary>
	/// Base shape of a diagram. Text bounds are kept unscaled and scaled on demand against the
	/// owning graphic.
	/// </summary>
	public class Element
	{
		private Color color = Color.FromArgb(50,50,50);
		private Color fill = Color.Transparent;
		private RectangleF computedTextBounds;
		private bool hover;
		private string textOverride;
		private bool allowsTextOverride;
		private LineCap cap;
		private int lineWidth;
		private SVGraphic graphic;
		private Color textOverrideBackColor = Color.Transparent;

		public Element(SVGraphic graphic, Group grp)
		{
			Graphic = graphic;
			Grp = grp;
		}

		/// <summary>
		/// Gets or sets the element color for the element in RGB form.
		/// </summary>
		public Color Color
		{
			get { return color; }
			set { color = value; }
		}

		/// <summary>
		/// Gets or sets the fill color for the element in RGB form.
		/// </summary>
		public Color Fill
		{
			get { return fill; }
			set { fill = value; }
		}

		/// <summary>
		/// Gets the text bounds relative to the computed arc values
		/// </summary>
		public RectangleF ComputedTextBounds
		{
			get { return computedTextBounds; }
			set { computedTextBounds = value; }
		}

		/// <summary>
		/// Gets the scaled text bounds relative to the display settings.
		/// </summary>
		public RectangleF ScaledTextBounds(float scale)
		{
			return Math.Scale(graphic, computedTextBounds, scale);
		}

		public bool Hover
		{
			get { return hover; }
			set { hover = value; }
		}
		
		public Color TextOverrideBackColor
		{
			get { return textOverrideBackColor; }
			set { textOverrideBackColor = value; }
		}

		/// <summary>
		/// Used to determine if HandleMouseMove can be called inherently or handled by the container.
		/// </summary>
		public bool HasComputedTextBounds
		{
			// An all-zero rectangle marks "no text bounds", so a real zero-size box at the origin
			// also counts as absent.
			get { return !ComputedTextBounds.Equals(new RectangleF(0, 0, 0, 0)); }
		}

		/// <summary>
		/// Used to override a dynamic text value on the element.
		/// </summary>
		public string TextOverride
		{
			get { return textOverride; }
			set { textOverride = value; }
		}

        /// <summary>
        /// Set the Cap for the path.
        /// </summary>
        public LineCap Cap
        {
            get { return cap; }
            set { cap = value; }
        }
        
		public int LineWidth
        {
            get { return lineWidth; }
            set { lineWidth = value; }
        }

		/// <summary>
		/// Used to determine if a text override is allowed for the given svg node.
		/// </summary>
		public bool AllowsTextOverride
		{
			get { return allowsTextOverride; }
			set { allowsTextOverride = value; }
		}
		
		/// <summary>
		/// Used to check, if a point is within the Computed Text Bounds
		/// </summary>
		public bool TestHit(PointF p)
		{
			bool value = false;
			if (HasComputedTextBounds)
			{
				if (ComputedTextBounds.Contains(p))
					value = true;
			}
			return value;
		}

		/// <summary>
		/// Used to check, if a point is within a rect, tests individual rects for an SVGDiagram which can have stars.
		/// </summary>
		public bool TestRect(PointF p)
		{
			// Only Rect instances can be hit here; every other element type always returns false.
			if (this is Rect)
				return (this as Rect).Rectangle.Contains(p);
			return false;
		}

		public SVGraphic Graphic
		{
			get { return graphic;}
			set { graphic = value; }
		}

		/// <summary>
		/// Web Diagram helper property.
		/// </summary>
		public Group Grp { get; set; }
	}

	public class Rect : Element
	{
		private RectangleF rectangle;

		public Rect(SVGraphic graphic, Group grp, RectangleF rectangle) : base(graphic, grp)
		{
			Rectangle = rectangle;
		}

		public RectangleF Rectangle
		{
			get { return rectangle; }
			set { rectangle = value; }
		}

		public override string ToString()
		{
			return "Rect";
		}

		/// <summary>
		/// Scales the two opposite corners and rebuilds width and height from them, so an offset
		/// applied by the scaling moves both corners alike.
		/// </summary>
		internal RectangleF Scaled(float scale)
		{
			PointF p1 = Math.Scale(Graphic, new PointF(Rectangle.X, Rectangle.Y), scale);
			PointF p2 = Math.Scale(Graphic, new PointF(Rectangle.Right, Rectangle.Bottom), scale);
			return new RectangleF(p1.X, p1.Y, p2.X - p1.X, p2.Y - p1.Y);
		}
	}
}
