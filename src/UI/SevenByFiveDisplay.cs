/*
 * Draws characters as 5 by 7 dot matrices. A text resource is parsed once into a static table of
 * dots per character. Render then paints each set dot as a square over a darker, slightly larger
 * square. Characters missing from the table draw nothing.
 */
using System.Collections.Generic;
using System.Drawing;
using Common.Compositing;

namespace Common.UI
{
    public class SevenByFiveDisplay
    {
        private const float INTERNAL_SCALE = 1.0f;
        /// <summary>
        /// Indexed [column, row], created on the first Init call and shared by all callers.
        /// </summary>
        private static Dictionary<char, bool[,]> Dots = null;
        public static void Render(char c, Graphics g, PointF p, float scale, Color color)
        {
            Init();
            if(Dots.ContainsKey(c))
            {
                for (int i = 0; i < 5; i++)
                {
                    for (int j = 0; j < 7; j++)
                    {
                        if (Dots[c][i, j])
                        {
                            RenderDot(g, p, i, j, scale, color);
                        }
                    }
                }
            }
        }

        private static void RenderDot(Graphics g, PointF p, int i, int j, float scale, Color color)
        {
            // Each dot is 2 grid units wide on a 3-unit pitch, offset by one dot size of padding.
            // At scale 2 a dot is 4 pixels, and dot (1, 0) lands at p + (10, 4).
            float gridUnit = INTERNAL_SCALE * scale;
            float dotSize = gridUnit * 2;

            float pad = dotSize;

            float x = p.X + (i * 3 * gridUnit) + pad;
            float y = p.Y + (j * 3 * gridUnit) + pad;

            RectangleF dotRect = new RectangleF(x, y, dotSize, dotSize);

            RectangleF dotRectRaised = dotRect;
            // Grows the rectangle by 20% of its size on each side. A 4-pixel dot becomes 5.6
            // pixels, leaving a 0.8-pixel darker rim around the bright square.
            dotRectRaised.Inflate(dotRect.Width * 0.2f, dotRect.Height * 0.2f);

            Color darkerColor = Operations.Darken(color, 0.75);
            

            using (SolidBrush darker = new SolidBrush(darkerColor))
            {
                g.FillRectangle(darker, dotRectRaised);
            }
            using (SolidBrush brush = new SolidBrush(color))
            {
                g.FillRectangle(brush, dotRect);
            }
        }
        public static void Init()
        {
            if (Dots == null)
            {
                Dots = new Dictionary<char, bool[,]>();
                
                string characters = Properties.Resources._7x5;
                // The resource is read as records of 8 non-empty CRLF lines. The first character
                // of the first line is the key, and the next seven lines are rows where '*' sets
                // the dot in that column. Blank lines are dropped, so they never count toward a
                // record.
                string[] entries = characters.Split(new string[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    for (int char_index = 0; char_index < entries.Length; char_index += 8)
                    {
                        char key = entries[char_index].Substring(0, 1)[0];

                        // A repeated key reuses the existing array, so a later record overwrites
                        // only the cells its rows reach.
                        if (!Dots.ContainsKey(key))
                        {
                            Dots.Add(key, new bool[5, 7]);
                        }
                        for (int row = 0; row < 7; row++)
                        {
                            // A row longer than 5 characters, or a truncated last record, throws.
                            // The catch then stops parsing and keeps the characters read so far.
                            // Because Dots is already non-null, Init never retries.
                            for (int col = 0; col < entries[char_index + row + 1].Length; col++)
                            {
                                Dots[key][col, row] = entries[char_index + row + 1][col] == '*';
                            }
                        }
                    }
                }
                catch {}
            }
        }
    }
}
