/*
 * Pairs a CultureInfo with display text; ToString returns that text, so list controls show it.
 */
namespace System.Globalization
{
    public class CultureInfoDisplayItem
    {
        public string DisplayName;
        public readonly CultureInfo CultureInfo;

        public CultureInfoDisplayItem(string displayName, CultureInfo cultureInfo)
        {
            DisplayName = displayName;
            this.CultureInfo = cultureInfo;
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
