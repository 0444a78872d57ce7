/*
 * Orders ListView rows by the text in one column, chosen through SortColumn and Order. Positive
 * integers sort numerically ahead of everything else, and other text is compared after stripping
 * enclosing parentheses. Rows in different groups compare as equal.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Common.Helpers
{
    public class SmartListViewSorter : IComparer
    {
        private int sortColumn;
        private SortOrder sortOrder;
        private CaseInsensitiveComparer ObjectCompare;

        public int SortColumn
        {
            get { return sortColumn; }
            set { sortColumn = value; }
        }

        public SortOrder Order
        {
            get { return sortOrder; }
            set { sortOrder = value; }
        }
        private char[] trimChars = { '(',')' };

        public SmartListViewSorter()
        {
            sortColumn = 0;
            sortOrder = SortOrder.None;
            ObjectCompare = new CaseInsensitiveComparer();
        }

        public int Compare(Object a, Object b)
        {
            int compareResult = 0;
            int result;
            ListViewItem listviewA = (ListViewItem)a;
            ListViewItem listviewB = (ListViewItem)b;
            // The result is 0 when the first item has a group different from the second's, or when
            // Order is None.
            if (listviewA.Group == null || listviewA.Group == listviewB.Group)
            {
                result = CompareText(listviewA.SubItems[sortColumn].Text, listviewB.SubItems[sortColumn].Text);
                if (sortOrder == SortOrder.Ascending)
                {
                    compareResult = result; 
                }
                else if (sortOrder == SortOrder.Descending)
                {
                    compareResult = -result;
                }
            }

            return compareResult;
        }

        private int CompareText(string a, string b)
        {
            int aInt;
            Int32.TryParse(a, out aInt);
            int bInt;
            Int32.TryParse(b, out bInt);

            // A failed parse leaves 0, so 0, negatives and text all fall through to the text
            // branch: "10" vs "9" gives 1, and "5" vs "abc" gives -1.
            if (aInt > 0 && bInt > 0)
                return aInt - bInt;

            if (aInt > 0)
                return -1;

            if (bInt > 0)
                return 1;

            // Parentheses are removed only when both ends have them, so "(b)" is compared as "b".
            if (a.StartsWith("(") && a.EndsWith(")"))
                a = a.Trim(trimChars);

            if (b.StartsWith("(") && b.EndsWith(")"))
                b = b.Trim(trimChars);

            return String.Compare(a, b);
        }
    }
}
