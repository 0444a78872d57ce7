/*
 * Renders a horizontal progress bar into a new Bitmap each time Image is read. The bar has a grey
 * vertical-gradient background and a fill whose length follows Percent. The fill runs ColorA to
 * ColorB over the left half and ColorB to ColorC over the right half, with a translucent white
 * highlight on its top half. DrawBar clips everything to an outline with notched corners before
 * DrawBorders adds the frame.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Common.UI
{
	public class ColorProgressBar
	{
		public int Width { get; set; }
		public int Height { get; set; }
		/// <summary>
		/// Read as a 0 to 100 value and not clamped here.
		/// </summary>
		public double Percent
		{
			get;
			set;
		}
		public Color ColorA = Color.Green;
		public Color ColorB = Color.Yellow;
		public Color ColorC = Color.Red;
		
		private Pen BorderPen { get; set; }
		
		public ColorProgressBar(int Width, int Height)
		{
			this.Width = Width;
			this.Height = Height;
			BorderPen = new Pen(SystemColors.ControlDarkDark);
		}

		public ColorProgressBar(int Width, int Height, Color ColorA, Color ColorB, Color ColorC)
		{
			this.Width = Width;
			this.Height = Height;
			BorderPen = new Pen(SystemColors.ControlDarkDark);
			this.ColorA = ColorA;
			this.ColorB = ColorB;
			this.ColorC = ColorC;
		}

		/// <summary>
		/// Each read builds a fresh bitmap, which the caller then owns and disposes.
		/// </summary>
		public Bitmap Image
		{
			get
			{
				return ComputeImage();
			}
		}

		private Bitmap ComputeImage()
		{
			Bitmap bitmap = new Bitmap(Width, Height);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				DrawBar(g);
				DrawBorders(g);
			}
			return bitmap;
		}

		private void DrawBar(Graphics g)
		{
			// Traces the outline with one-pixel notches cut at each corner. For Width 10 and
			// Height 6, the top edge runs from x 1 to 8 at y 0, and the right edge runs from y 1
			// to 4 at x 9.
			GraphicsPath GP = new GraphicsPath();
			GP.AddLine(new Point(0, 1), new Point(1, 1));
			GP.AddLine(new Point(1, 1), new Point(1, 0));
			GP.AddLine(new Point(1, 0), new Point(Width - 2, 0));
			GP.AddLine(new Point(Width - 2, 0), new Point(Width - 2, 1));
			GP.AddLine(new Point(Width - 2, 1), new Point(Width - 1, 1));
			GP.AddLine(new Point(Width - 1, 1), new Point(Width - 1, Height - 2));
			GP.AddLine(new Point(Width - 1, Height - 2), new Point(Width - 2, Height - 2));
			GP.AddLine(new Point(Width - 2, Height - 2), new Point(Width - 2, Height - 1));
			GP.AddLine(new Point(Width - 2, Height - 1), new Point(1, Height - 1));
			GP.AddLine(new Point(1, Height - 1), new Point(1, Height - 2));
			GP.AddLine(new Point(1, Height - 2), new Point(0, Height - 2));
			GP.AddLine(new Point(0, Height - 2), new Point(0, 1));
			g.SetClip(GP, CombineMode.Replace);
			
			// The two gradient rectangles overlap around the middle, so no seam is left where
			// ColorB meets. For Width 100, part one spans x 0 to 50, and part two starts at 49
			// with width 51.
			LinearGradientBrush LGBrushPart1 = new LinearGradientBrush(new Rectangle(0,0, Width / 2 + 1, Height), ColorA, ColorB, LinearGradientMode.Horizontal);
			LinearGradientBrush LGBrushPart2 = new LinearGradientBrush(new Rectangle(Width / 2 - 1, 0, Width / 2 + 1, Height), ColorB, ColorC, LinearGradientMode.Horizontal);
			SolidBrush HighLight = new SolidBrush(Color.FromArgb(60, Color.White));
			LinearGradientBrush BGBrush = new LinearGradientBrush(new Rectangle(0,0, Width, Height), Color.FromArgb(184, 184, 184), Color.FromArgb(228, 228, 228), LinearGradientMode.Vertical);

			g.FillRectangle(BGBrush, new Rectangle(0, 0, Width, Height));
			// For Width 101 and Percent 50, BarWidth is 50, which is not above Width/2 = 50, so
			// only the first gradient is drawn. For Percent 75, BarWidth is 75, so the left half
			// is filled and part two fills from x 50 with width 25.
			int BarWidth = (int)System.Math.Round((Width - 1) * Percent / 100d);
			if (BarWidth <= Width / 2)
			{
				g.FillRectangle(LGBrushPart1, new Rectangle(0, 0, BarWidth, Height - 1));
				g.FillRectangle(HighLight, new Rectangle(0, 0, BarWidth, Height / 2));
			}
			else
			{
				g.FillRectangle(LGBrushPart1, new Rectangle(0, 0, Width / 2, Height - 1));
				g.FillRectangle(LGBrushPart2, new Rectangle(Width / 2, 0, BarWidth - Width / 2, Height - 1));
				g.FillRectangle(HighLight, new Rectangle(0, 0, Width / 2, Height / 2));
				g.FillRectangle(HighLight, new Rectangle(Width / 2, 0, BarWidth - Width / 2, Height / 2));
			}

			HighLight.Dispose();
			LGBrushPart1.Dispose();
			LGBrushPart2.Dispose();
			BGBrush.Dispose();
			GP.Dispose();
		}

		private void DrawBorders(Graphics g)
		{
			// Drawn on the same Graphics after DrawBar, so the notched clip set there still
			// applies to these lines.
			g.DrawLine(BorderPen, new Point(1, 0), new Point(Width - 2, 0));
			g.DrawLine(BorderPen, new Point(1, Height - 2), new Point(Width - 2, Height - 2));
			g.DrawLine(BorderPen, new Point(0, 1), new Point(0, Height - 2));
			g.DrawLine(BorderPen, new Point(Width - 2, 1), new Point(Width - 2, Height - 2));
			
		}
	}
}
