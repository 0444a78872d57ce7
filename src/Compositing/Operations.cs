using System.Drawing;

namespace Common.Compositing
{
    public static class Operations
    {
        /// <summary>
        /// Scales the red, green and blue parts by factor, keeping alpha.
        /// </summary>
        public static Color Darken(Color color, double factor)
        {
            return Color.FromArgb(color.A, (int)(color.R * factor), (int)(color.G * factor), (int)(color.B * factor));
        }
    }
}
