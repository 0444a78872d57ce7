/*
 * Holds a staff member's first and last name and joins them with one space for display.
 */
namespace Common.Helpers
{
    public class StaffName
    {
        private string first;
        private string last;
        
        public string First
        {
            get { return first; }
            set { first = value; }
        }
        
        public string Last
        {
            get { return last; }
            set { last = value; }
        }

        public StaffName(string first, string last)
        {
            First = first;
            Last = last;
        }

        public override string ToString()
        {
            // A null part counts as empty, so ("A", null) gives "A ".
            return First + " " + Last;
        }
    }
}
