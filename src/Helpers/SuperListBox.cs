/*
 * A ListBox that paints everything itself: OnPaint fills the damaged area with BackColor, then
 * calls OnDrawItem for each visible item with a Selected or Default state derived from
 * SelectionMode. OnDrawItem draws the text read through DisplayMember by reflection.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Common.Helpers
{
    public class SuperListBox : ListBox
    {
        public SuperListBox()
        {
            // UserPaint routes all painting through OnPaint, ResizeRedraw repaints the whole
            // control on resize, and double buffering keeps the repaint from flickering.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            DrawMode = DrawMode.OwnerDrawFixed;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // The count check keeps Items[e.Index] from being evaluated when the list is empty.
            if (this.Items.Count > 0)
            {
                // DrawBackground uses e.State, so a Selected item gets the system highlight while
                // its text is still drawn in ForeColor.
                e.DrawBackground();
                Type tObj = this.Items[e.Index].GetType();

                // get the member property using reflection
                System.Reflection.PropertyInfo mpDisplay = tObj.GetProperty(this.DisplayMember);
                string strDisplayText = "";

                // validity check that the object has the properties selected
                if (mpDisplay != null)
                {
                    try
                    {
                        // A getter that throws shows " -- ", and a property that returns null
                        // falls back to the item's own ToString.
                        object displayValue = mpDisplay.GetValue(this.Items[e.Index], null);

                        if (displayValue != null)
                        {
                            strDisplayText = displayValue.ToString();
                        }
                        else
                        {
                            strDisplayText = this.Items[e.Index].ToString();
                        }
                    }
                    catch (Exception)
                    {
                        strDisplayText = " -- ";
                    }
                }
                else
                {
                    // the object didn't have that property, just display it in text form.
                    strDisplayText = this.Items[e.Index].ToString();
                }

                e.Graphics.DrawString(strDisplayText, e.Font, new SolidBrush(this.ForeColor), new PointF(e.Bounds.X, e.Bounds.Y));
            }

            // base.OnDrawItem raises the DrawItem event after this drawing, so handlers can paint
            // over it.
            base.OnDrawItem(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Region itemRegion = new Region(e.ClipRectangle);

            e.Graphics.FillRegion(new SolidBrush(this.BackColor), itemRegion);

            if (this.Items.Count > 0)
            {
                for (int i = 0; i < this.Items.Count; ++i)
                {
                    Rectangle itemRectangle = GetItemRectangle(i);

                    // Items outside the clip rectangle are skipped, so a partial repaint only
                    // redraws the items it touches.
                    if (e.ClipRectangle.IntersectsWith(itemRectangle))
                    {
                        // SelectionMode.None matches none of these tests, so every item is drawn
                        // unselected.
                        if ((this.SelectionMode == SelectionMode.One && this.SelectedIndex == i)
                               || (this.SelectionMode == SelectionMode.MultiSimple && this.SelectedIndices.Contains(i))
                               || (this.SelectionMode == SelectionMode.MultiExtended && this.SelectedIndices.Contains(i)))
                        {
                            OnDrawItem(new DrawItemEventArgs(e.Graphics, this.Font, itemRectangle, i, DrawItemState.Selected, this.ForeColor, this.BackColor));
                        }
                        else
                        {
                            OnDrawItem(new DrawItemEventArgs(e.Graphics, this.Font, itemRectangle, i, DrawItemState.Default, this.ForeColor, this.BackColor));
                        }
                        
                        itemRegion.Complement(itemRectangle);
                    }
                }
            }

            base.OnPaint(e);
        }
    }
}
