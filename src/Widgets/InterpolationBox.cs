using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
namespace Common.Widgets
{
    /// <summary>
    /// A picture box control that can be beset by pass by pass
	/// IMAGE resampling techniques
    /// </summary>
    public class InterpolationBox : System.Windows.Forms.PictureBox
    {
        private InterpolationMode interpolation; 
        private PixelOffsetMode pixelOffset = PixelOffsetMode.Half;
        
        public InterpolationBox()
        {
        }
        /// <summary>
        /// Passes the maximum size through to the base picture box.
        /// </summary>
        public override System.Drawing.Size MaximumSize
        {
            get
            {
                return base.MaximumSize;
            }
            set
            {
                base.MaximumSize = value;
            }
        }
        /// <summary>
        /// Sets or returns the InterpolationMode of the InterpolationBox
        /// </summary>
        public InterpolationMode Interpolation
        {
            get
            {
                return interpolation;
            }
            set
            {
                if (value != InterpolationMode.Invalid) 
                    interpolation=value;
            }
        }
        /// <summary>
        /// Sets or returns the PixelOffsetMode of the InterpolationBox
        /// </summary>
        public PixelOffsetMode PixelOffset
        {
            get
            {
                return pixelOffset;
            }
            set
            {
                if (value != PixelOffsetMode.Invalid) 
                    pixelOffset=value;
            }
        } 
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            e.Graphics.InterpolationMode = this.Interpolation;
            e.Graphics.PixelOffsetMode = this.PixelOffset;
            base.OnPaint(e);
        }
    }
}
