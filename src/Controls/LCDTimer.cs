/*
 * Shows a time of day as six LCD-style digit images on a fixed tool window. A time set through
 * LCDTime, or a switch of State to On, goes through Parse. Parse splits hours, minutes and seconds
 * into tens and units, and ChangeLCDValue redraws only the digits whose cached value differs into
 * an off-screen LCD image. Each redraw asks UpdateRequired for one repaint, and OnPaint then
 * copies the LCD image onto the face-plate image and draws that to the window. Switching State
 * away from On blanks every digit through Clear.
 */
namespace Common.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Resources;
    using System.Windows.Forms;
    public class LCDTimer : Form
    {
        /// <summary>
        /// Guards Dispose so the images are freed at most once, even when Dispose runs again.
        /// </summary>
        private bool bDisposing;
        /// <summary>
        /// Set when a change is drawn into the LCD image, and cleared by OnPaint after it copies
        /// that image onto the background. While it is set, further changes do not call Invalidate
        /// again.
        /// </summary>
        private bool bUpdateRequired;
        private DateTime dtLCDTime;
        /// <summary>
        /// Its default is On, the first enum member, so a new timer shows each LCDTime it is given
        /// without State being set.
        /// </summary>
        private LCDState lsState;
        /// <summary>
        /// Top-left pixel of each digit within the LCD image. The seconds sit lower (y 10 rather
        /// than 3) because they use the smaller digit images.
        /// </summary>
        private Dictionary<LCDTimeType, Point> dnLCDBitmapLocations;
        /// <summary>
        /// Image index each digit currently shows, indexed by the LCDTimeType value cast to int: 0
        /// to 9 for digits, 10 for blank.
        /// </summary>
        private int[] iTimeTypeValues;

        private ImageList ilLargeImages;
        private ImageList ilSmallImages;
        private Image imgBackground;
        private Image imgLCDDisplay;

        /// <summary>
        /// Loads the digit images and plates from the resource manager, which must hold every named
        /// entry below; nothing is drawn onto the LCD image yet.
        /// </summary>
        public LCDTimer(ResourceManager resources)
        {
            if (resources == null)
            {
                throw new ArgumentNullException("resources");
            }

            this.InitializeComponent();

            this.dnLCDBitmapLocations = new Dictionary<LCDTimeType, Point>();
            this.dnLCDBitmapLocations.Add(LCDTimeType.HourTens, new Point(6, 3));
            this.dnLCDBitmapLocations.Add(LCDTimeType.HourUnits, new Point(22, 3));
            this.dnLCDBitmapLocations.Add(LCDTimeType.MinuteTens, new Point(50, 3));
            this.dnLCDBitmapLocations.Add(LCDTimeType.MinuteUnits, new Point(67, 3));
            this.dnLCDBitmapLocations.Add(LCDTimeType.SecondTens, new Point(93, 10));
            this.dnLCDBitmapLocations.Add(LCDTimeType.SencondUnits, new Point(107, 10));

            this.iTimeTypeValues = new int[this.dnLCDBitmapLocations.Count];
            // Every slot starts at -1, which no digit or blank index equals, so the first Parse
            // redraws all six digits.
            for (int i = 0; i < this.iTimeTypeValues.Length; i++)
            {
                this.iTimeTypeValues[i] = -1;
            }


            this.ilLargeImages = new ImageList();
            this.ilLargeImages.TransparentColor = Color.Transparent;
            this.ilLargeImages.ColorDepth = ColorDepth.Depth32Bit;
            // Images are added in order, so a digit's value is its index in the list; the blank
            // image lands at index 10.
            this.ilLargeImages.Images.Add((Bitmap)resources.GetObject("lcd_large_0"));
            this.ilLargeImages.Images.Add((Bitmap)resources.GetObject("lcd_large_1"));
            this.ilLargeImages.Images.Add((Bitmap)resources.GetObject("lcd_large_2"));
            this.ilLargeImages.Images.Add((Bitmap)resources.GetObject("lcd_large_3"));
            this.ilLargeImages.Images.Add((Bitmap)resources.GetObject("lcd_large_4"));
            this.ilLargeImages.Images.Add((Bitmap)resources.GetObject("lcd_large_5"));
            this.ilLargeImages.Images.Add((Bitmap)resources.GetObject("lcd_large_6"));
            this.ilLargeImages.Images.Add((Bitmap)resources.GetObject("lcd_large_7"));
            this.ilLargeImages.Images.Add((Bitmap)resources.GetObject("lcd_large_8"));
            this.ilLargeImages.Images.Add((Bitmap)resources.GetObject("lcd_large_9"));
            this.ilLargeImages.Images.Add((Bitmap)resources.GetObject("lcd_large_blank"));
            // Each large digit is 17 by 23 pixels, and DrawDigit copies exactly this size.
            this.ilLargeImages.ImageSize = new Size(17, 23);

            this.ilSmallImages = new ImageList();
            this.ilSmallImages.TransparentColor = Color.Transparent;
            this.ilSmallImages.ColorDepth = ColorDepth.Depth32Bit;
            this.ilSmallImages.Images.Add((Bitmap)resources.GetObject("lcd_small_0"));
            this.ilSmallImages.Images.Add((Bitmap)resources.GetObject("lcd_small_1"));
            this.ilSmallImages.Images.Add((Bitmap)resources.GetObject("lcd_small_2"));
            this.ilSmallImages.Images.Add((Bitmap)resources.GetObject("lcd_small_3"));
            this.ilSmallImages.Images.Add((Bitmap)resources.GetObject("lcd_small_4"));
            this.ilSmallImages.Images.Add((Bitmap)resources.GetObject("lcd_small_5"));
            this.ilSmallImages.Images.Add((Bitmap)resources.GetObject("lcd_small_6"));
            this.ilSmallImages.Images.Add((Bitmap)resources.GetObject("lcd_small_7"));
            this.ilSmallImages.Images.Add((Bitmap)resources.GetObject("lcd_small_8"));
            this.ilSmallImages.Images.Add((Bitmap)resources.GetObject("lcd_small_9"));
            this.ilSmallImages.Images.Add((Bitmap)resources.GetObject("lcd_small_blank"));
            // Seconds digits are 12 by 15 pixels.
            this.ilSmallImages.ImageSize = new Size(12, 15);

            this.imgBackground = (Bitmap)resources.GetObject("lcd_face_plate");
            this.imgLCDDisplay = (Bitmap)resources.GetObject("lcd_base");

            // Sizing the client area to the face plate lets OnPaint cover the whole window with
            // one image, which is why OnPaintBackground does nothing.
            this.ClientSize = this.imgBackground.Size;
        }

        /// <summary>
        /// Opens a Graphics on the LCD image for one digit and disposes it afterwards. Parse and
        /// Clear instead share one Graphics across several digits.
        /// </summary>
        protected void ChangeLCDValue(LCDTimeType lcdtype, int value)
        {
            using (Graphics graphics = Graphics.FromImage(this.imgLCDDisplay))
            {
                this.ChangeLCDValue(lcdtype, value, graphics);
            }
        }

        protected void ChangeLCDValue(LCDTimeType lcdtype, int value, Graphics g)
        {
            if (g == null)
            {
                throw new ArgumentNullException("g");
            }

            // Any value outside 0 to 10 shows the blank image; for example, -1 and 12 both become
            // 10.
            if (value < 0 || value > 10)
            {
                value = 10;
            }

            // The cache is updated before DrawDigit, which reads the image index back from it.
            this.iTimeTypeValues[(int)lcdtype] = value;
            this.DrawDigit(lcdtype, g);
            this.UpdateRequired();
        }


        public void Clear()
        {
            using (Graphics graphics = Graphics.FromImage(this.imgLCDDisplay))
            {
                foreach (LCDTimeType type in this.dnLCDBitmapLocations.Keys)
                {
                    // 10 is the blank index, so every digit goes dark. Because the cache then
                    // holds blanks, the next Parse redraws all six digits.
                    this.ChangeLCDValue(type, 10, graphics);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only the first explicit Dispose frees the images; base.Dispose still runs every
            // time.
            if (disposing && !this.bDisposing)
            {
                this.bDisposing = !this.bDisposing;
                this.dnLCDBitmapLocations.Clear();
                this.imgBackground.Dispose();
                this.imgLCDDisplay.Dispose();
                this.ilLargeImages.Dispose();
                this.ilSmallImages.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Paints the cached image for one digit over its slot in the LCD image. The seconds use
        /// the small list and the other digits the large one.
        /// </summary>
        protected void DrawDigit(LCDTimeType lcdtype, Graphics g)
        {
            if (g == null)
            {
                throw new ArgumentNullException("g");
            }

            ImageList imgs;
            if ((lcdtype == LCDTimeType.SecondTens) || (lcdtype == LCDTimeType.SencondUnits))
            {
                imgs = this.ilSmallImages;
            }
            else
            {
                imgs = this.ilLargeImages;
            }

            // The destination is the digit's slot, and the source is the whole digit image from
            // its top-left corner, so nothing is scaled.
            Rectangle rectangle = new Rectangle(dnLCDBitmapLocations[lcdtype], imgs.ImageSize);
            Rectangle rectangle2 = new Rectangle(new Point(0, 0), imgs.ImageSize);

            g.DrawImage(imgs.Images[this.iTimeTypeValues[(int)lcdtype]], rectangle, rectangle2, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// Parse uses this to skip digits that already show the wanted value.
        /// </summary>
        protected bool EqualsLCDValue(LCDTimeType lcdtype, int value)
        {
            return (this.iTimeTypeValues[(int)lcdtype] == value);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.CausesValidation = false;
            this.ClientSize = new Size(292, 266);
            this.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LCDTimer";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.ResumeLayout(false);
        }

        public DateTime LCDTime
        {
            get
            {
                return dtLCDTime;
            }
            set
            {
                dtLCDTime = value;
                // While State is Off the time is only stored; switching State to On parses it
                // then.
                if (this.State == LCDState.On)
                {
                    this.Parse(dtLCDTime);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // While the form reports Disposing, only the base painting runs, so images freed in
            // Dispose are not drawn.
            if (!this.Disposing)
            {
                if (this.bUpdateRequired)
                {
                    this.bUpdateRequired = !this.bUpdateRequired;

                    //Draw LCD to Background
                    Rectangle srcRect = new Rectangle(0, 0, imgLCDDisplay.Width, imgLCDDisplay.Height);
                    // The LCD image is placed at (37, 84) on the face plate.
                    Rectangle destRect = new Rectangle(37, 84, imgLCDDisplay.Width, imgLCDDisplay.Height);
                    // The composite is drawn into imgBackground itself, so the face plate keeps
                    // the latest digits. Later paints with no change just redraw that image.
                    using (Graphics g = Graphics.FromImage(this.imgBackground))
                    {
                        g.DrawImage(this.imgLCDDisplay, destRect, srcRect, GraphicsUnit.Pixel);
                    }
                }

                e.Graphics.DrawImage(this.imgBackground, new Point(0, 0));
            }
            else
            {
                base.OnPaint(e);
            }
        }

        /// <summary>
        /// Left empty because OnPaint draws an image the size of the client area, so erasing first
        /// would only paint the area twice.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        }

        /// <summary>
        /// Splits the time into six digits and redraws only those that changed. For example,
        /// 13:45:07 gives 1, 3, 4, 5, 0, 7.
        /// </summary>
        protected void Parse(DateTime lcdtime)
        {
            // The Graphics is created only on the first changed digit and shared by the rest. The
            // finally block disposes it even if drawing throws.
            Graphics g = null;
            try
            {
                for (int i = 0; i < this.iTimeTypeValues.Length; i++)
                {
                    int iValue;
                    switch ((LCDTimeType)i)
                    {
                        case LCDTimeType.HourTens:
                            iValue = lcdtime.Hour / 10;
                            break;
                        case LCDTimeType.HourUnits:
                            iValue = lcdtime.Hour % 10;
                            break;
                        case LCDTimeType.MinuteTens:
                            iValue = lcdtime.Minute / 10;
                            break;
                        case LCDTimeType.MinuteUnits:
                            iValue = lcdtime.Minute % 10;
                            break;
                        case LCDTimeType.SecondTens:
                            iValue = lcdtime.Second / 10;
                            break;
                        case LCDTimeType.SencondUnits:
                            iValue = lcdtime.Second % 10;
                            break;
                        default:
                            iValue = -1;
                            break;
                    }

                    if (!this.EqualsLCDValue((LCDTimeType)i, iValue))
                    {
                        if (g == null)
                        {
                            g = Graphics.FromImage(this.imgLCDDisplay);
                        }
                        this.ChangeLCDValue((LCDTimeType)i, iValue, g);
                    }
                }
            }
            finally
            {
                if (g != null)
                {
                    g.Dispose();
                }
            }
        }

        
        public LCDState State
        {
            get
            {
                return lsState;
            }
            set
            {
                // Setting the same state again does nothing. Otherwise On shows the stored LCDTime
                // and Off blanks every digit.
                if (value != this.lsState)
                {
                    this.lsState = value;
                    if (this.lsState == LCDState.On)
                    {
                        this.Parse(this.LCDTime);
                    }
                    else
                    {
                        this.Clear();
                    }
                }
            }
        }


        /// <summary>
        /// Coalesces repaints: only the first change since the last paint invalidates the window.
        /// </summary>
        protected void UpdateRequired()
        {
            if (!this.bUpdateRequired)
            {
                this.bUpdateRequired = !this.bUpdateRequired;
                this.Invalidate();
            }
        }

        public enum LCDState
        {
            On, Off
        }

        protected enum LCDTimeType
        {
            HourTens, HourUnits, MinuteTens, MinuteUnits, SecondTens, SencondUnits
        }
    }
}
