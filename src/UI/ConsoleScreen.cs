/*
 * Renders a text console onto a bitmap shown by the canvas picture box. Text is kept as a list of
 * lines, and the last entry is the line still being written to. Each Write, WriteLine or Clear
 * repaints the whole bitmap from that list. Characters are placed one by one on a fixed 8 by 14
 * pixel grid, so every character takes one cell whatever its glyph width.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Common.Helpers;

namespace Common.UI
{
    public partial class ConsoleScreen : UserControl
    {
        private Font ScreenFont = null;

        private List<string> lines = new List<string>();
        public ConsoleScreen()
        {
            InitializeComponent();
            CustomFontFamily family = new CustomFontFamily(Properties.Resources.dosscreen);
            this.ScreenFont = new Font(family.Family, 12);
            family.Dispose();
            // The bitmap is sized once, from the canvas size at construction.
            canvas.Image = new Bitmap(canvas.Width, canvas.Height);

            Draw();
        }

        public void WriteLine(string data)
        {
            if (lines.Count > 0)
            {
                lines[lines.Count - 1] += data;
            }
            else 
            {
                lines.Add(data);
            }
            // The text is appended to the current last line, then a new empty line is started. So
            // Write("a") followed by WriteLine("b") leaves ["ab", ""], and the next Write lands on
            // the fresh line.
            lines.Add(string.Empty);
            
            Draw();
        }

        public void Write(string data)
        {
            if (lines.Count > 0)
            {
                lines[lines.Count - 1] += data;
            }
            else
            {
                lines.Add(data);
            }
            Draw();
        }

        public void Clear()
        {
            lines.Clear();
            Draw();
        }

        private void Draw()
        {
            float lineHeight = 14;
            float charWidth = 8;
            using (Graphics g = Graphics.FromImage(canvas.Image))
            using(SolidBrush FORE = new SolidBrush(Color.Orange))
            {
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                
                g.Clear(Color.Black);
                try
                {
                    // Nothing scrolls. With 14-pixel rows on the 450-pixel bitmap, rows from index
                    // 33 on start below the image and are not visible.
                    for (int j = 0; j < lines.Count; j++)
                    {
                        for (int i = 0; i < lines[j].Length; i++)
                        {
                            string character = lines[j].Substring(i, 1);
                            g.DrawString(character, ScreenFont, FORE, new PointF(i * charWidth, j * lineHeight));
                        }
                    }
                }
                catch { }
            }
            // Drawing into the Image does not repaint the picture box, so the canvas is
            // invalidated to show the new bitmap.
            canvas.Invalidate();
        }
        
    }
}
