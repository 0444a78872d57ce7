/*
 * Shows an image in picture box A and scrolls it by moving A relative to the control. Configure
 * jumps to a page whose size is one control width or height. Forward and Reverse move by a number
 * of pixels, and Position reads back the current offset. SetLocation marshals moves onto the UI
 * thread, and B is hidden whenever an image is set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Common.UI
{
    public partial class ScrollSheet : UserControl
    {
        public Orientation Orientation
        {
            get { return orientation; }
            set { orientation = value; }
        }
        private Orientation orientation;

        private bool Configured
        {
            get { return configured; }
            set { configured = value; }
        }
        private bool configured;

        private int CurrentIndex  {get;set;}

        /// <summary>
        /// Setting an image resizes both boxes to the image and reapplies the current page, so the
        /// page offset is kept across image changes.
        /// </summary>
        public Image Image
        {
            get
            {
                return A.Image;
            }
            set
            {
                A.Image = value;
                if (value != null)
                {
                    A.Size = value.Size;
                    B.Size = A.Size;
                }
                B.Visible = false;
                Configure(CurrentIndex);
            }
        }

        public ScrollSheet()
        {
            InitializeComponent();
            this.Orientation = Orientation.Horizontal;
        }

        /// <summary>
        /// Each page is one control size and the index is not clamped. Index 2 in horizontal mode
        /// on a 246-wide control puts A at x = -492.
        /// </summary>
        public void Configure(int index)
        {
            if (Orientation == Orientation.Horizontal)
            {
                A.Location = new System.Drawing.Point(-index * this.Width, 0);
                
            }
            if (Orientation == Orientation.Vertical)
            {
                A.Location = new System.Drawing.Point(0, -index * this.Height);
            }
            CurrentIndex = index;
        }

        /// <summary>
        /// Reports the offset's magnitude: A.Left of -492 gives 492, and a positive offset of 5
        /// also gives 5.
        /// </summary>
        public int Position
        {
            get
            {
                if (Orientation == Orientation.Horizontal)
                {
                    return Math.Abs(A.Left);
                }
                return Math.Abs(A.Top);
            }
        }

        public void Forward()
        {
            Forward(1);
        }

        public void Reverse()
        {
            Reverse(1);
        }

        /// <summary>
        /// Moves A left or up by value pixels. Horizontal moves are not clamped. Vertical moves
        /// stay between 0 and -(image height - control height): a 500-high image in a 210-high
        /// control stops at -290, and an image shorter than the control stays at 0.
        /// </summary>
        public void Forward(int value)
        {
            if (Orientation == Orientation.Horizontal)
            {
                SetLocation(new Point(A.Left - value, 0));
                return;
            }

            int y = A.Top - value;
            if (y > 0)
            {
                y = 0;
            }
            if (y < -Math.Max(A.Height - this.Height, 0))
            {
                y = -Math.Max(A.Height - this.Height, 0);
            }
            
            SetLocation(new Point(0, y));
        }

        private delegate void DSetLocation(Point point);

        /// <summary>
        /// When called off the UI thread, it re-invokes itself through Invoke, which waits until
        /// the UI thread has moved A.
        /// </summary>
        private void SetLocation(Point point)
        {
            if (this.InvokeRequired)
            {
                DSetLocation d = new DSetLocation(SetLocation);
                this.Invoke(d, new object[] { point });
                return;
            }
            A.Location = point;
        }

        /// <summary>
        /// Mirror of Forward(int): it moves A right or down, with the same vertical clamping.
        /// </summary>
        public void Reverse(int value)
        {
            if (Orientation == Orientation.Horizontal)
            {
                SetLocation (new Point(A.Left + value, 0));
                return;
            }

            int y = A.Top + value;
            if (y > 0)
            {
                y = 0;
            }
            if (y < -Math.Max(A.Height - this.Height, 0))
            {
                y = -Math.Max(A.Height - this.Height, 0);
            }
            
            SetLocation(new Point(0, y));
        }
    }
}
