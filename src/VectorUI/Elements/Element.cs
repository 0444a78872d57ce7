/*
 * Base drawable element of the vector UI. It holds fill, stroke, stroke width, colour, layer,
 * visibility, ID, bounds and the owning graphic, with defaults of black fill, transparent stroke,
 * width 0.75 and layer -1. Custom serialization stores each value under a named key, and the
 * deserialization constructor reads the same keys back.
 */
using System;
using System.Drawing;

namespace Common.VectorUI.Elements
{
    [Serializable]
    public class Element : System.Runtime.Serialization.ISerializable
    {
        public bool Visible {get;set;}
        
        public Color Color { get { return color; } set { color = value; } }
        /// <summary>
        /// Kept apart from Fill and Stroke, and transparent unless set.
        /// </summary>
        private Color color = Color.Transparent;
        
        public event BeforeDrawElementOverride OnBeforeDrawElement;

        public Color Fill { get { return fill; } set { fill = value; } }
        private Color fill = Color.Black;

        public Color Stroke { get { return stroke; } set { stroke = value; } }
        private Color stroke = Color.Transparent;

        public float StrokeWidth { get { return strokeWidth; } set { strokeWidth = value; } }
        private float strokeWidth = 0.75f;

        public System.Drawing.RectangleF bounds;

        public int Layer { get { return layer; } set { layer = value; } }
        private int layer = -1;

        public VectorGraphic Graphic { get { return graphic; } set { graphic = value; } }
        private VectorGraphic graphic;

        public string ID {get;set;}

        public Element(VectorGraphic graphic, string ID, Color Fill, Color Stroke, float StrokeWidth)
        {
            this.Graphic = graphic;
            this.Fill = Fill;
            this.Stroke = Stroke;
            this.ID = ID;
            this.StrokeWidth = StrokeWidth;
            // New elements start visible; deserialized ones take the stored flag instead.
            Visible = true;
        }

        /// <summary>
        /// Raises the before-draw event with null as its third argument and returns false whether
        /// or not handlers exist. It never assigns overrideElement, so callers always see no
        /// override.
        /// </summary>
        internal bool DoOverride(System.Drawing.Graphics g, ref Element overrideElement)
        {
            if (OnBeforeDrawElement != null)
            {
                OnBeforeDrawElement(this, g, null);
                return false;
            }
            return false;
        }

        #region Deserialisation
        /// <summary>
        /// The keys must match those written by GetObjectData. SerializationInfo.GetValue throws
        /// when a key is missing. Event subscribers are not restored.
        /// </summary>
        public Element(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
        {

            this.bounds = (System.Drawing.RectangleF)info.GetValue("Bounds", typeof(System.Drawing.RectangleF));
            this.Color = (System.Drawing.Color)info.GetValue("Color", typeof(System.Drawing.Color));
            this.Fill = (System.Drawing.Color)info.GetValue("Fill", typeof(System.Drawing.Color));
            this.Graphic = (VectorGraphic)info.GetValue("Graphic", typeof(VectorGraphic));
            this.ID = (string)info.GetValue("ID", typeof(string));
            this.Layer = (int)info.GetValue("Layer", typeof(int));
            this.Stroke = (System.Drawing.Color)info.GetValue("Stroke", typeof(System.Drawing.Color));
            this.StrokeWidth = (float)info.GetValue("StrokeWidth", typeof(float));
            this.Visible = (bool)info.GetValue("Visible", typeof(bool));
        }

        #endregion
        #region Serialisation
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
        {
            info.AddValue("Bounds", this.bounds);
            info.AddValue("Color", this.Color);
            info.AddValue("Fill", this.Fill);
            // The owning VectorGraphic goes into the same object graph, so it must be serializable
            // as well.
            info.AddValue("Graphic", this.Graphic);
            info.AddValue("ID", this.ID);
            info.AddValue("Layer", this.Layer);
            info.AddValue("Stroke", this.Stroke);
            info.AddValue("StrokeWidth", this.StrokeWidth);
            info.AddValue("Visible", this.Visible);
        }
        #endregion
    }
}
