/*
 * Static text utilities for splitting and parsing delimited values into points, rectangles and
 * integer pairs. They also change case and wrapping, replace macros by regex, and check the format
 * of GUIDs, IP addresses and e-mail addresses. Others format sizes, times, signed numbers and
 * large counts for display. Each method works only on its arguments and keeps no state; the only
 * shared data are the patterns in the static fields. LocalizationAgent's macro lookup relies on
 * MacroReplace.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;

namespace Common.Helpers
{
    public static class StringHelper
    {
        /// <summary>
        /// Compiled once for reuse by IsGuid; it accepts 8-4-4-4-12 groups of hex digits in either
        /// case.
        /// </summary>
        private static Regex isGuid = new Regex(@"^(\{){0,1}[0-9a-fA-F]{8}\-[0-9a-fA-F]{4}\-[0-9a-fA-F]{4}\-[0-9a-fA-F]{4}\-[0-9a-fA-F]{12}(\}){0,1}$",RegexOptions.Compiled);
        /// <summary>
        /// Lazy match, so each tag ends at its own first '&gt;' rather than at the last one in the
        /// text.
        /// </summary>
        private static string HTML_TAGS = "<(.|\\n)*?>";
        /// <summary>
        /// Checked with IgnoreCase, so the [A-Z]{2} branch accepts any two-letter ending in either
        /// case.
        /// </summary>
        private const string EMAIL_PATTERN = @"^[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+(?:[A-Z]{2}|com|org|net|edu|gov|mil|biz|info|mobi|name|aero|asia|jobs|museum)\b$";

        public static List<string> TokenizeSemiColon(string text)
        {
            var result = new List<string>();
            // Surrounding double quotes are trimmed first and empty pieces are kept, so a quoted
            // 1;;2 gives "1", "" and "2".
            if (!string.IsNullOrEmpty(text))
                result.AddRange(text.Trim('\"').Split(';'));
            return result;
        }

        public static bool TryParsePoint(string text, out Point p)
        {
            p = new Point();
            var result = false;
            if (!string.IsNullOrEmpty(text))
            {
                // Expects x,y with optional enclosing quotes: "3,4" gives (3, 4). On failure p
                // stays (0, 0).
                var split = text.Trim('\"').Split(',');
                int x, y;
                if (split.Length == 2 &&
                    int.TryParse(split[0], out x) &&
                    int.TryParse(split[1], out y))
                {
                    p = new Point(x, y);
                    result = true;
                }
            }
            return result;
        }

        public static bool ParseRectString(string text, out Rectangle rect)
        {
            bool result = true;
            List<string> vals = TokenizeSemiColon(text);
            rect = Rectangle.Empty;
            if (vals.Count != 4)
            {
                result = false;
            }
            else
            {
                int left, top, right, bottom;
                if (int.TryParse(vals[0], out left) &&
                    int.TryParse(vals[1], out top) &&
                    int.TryParse(vals[2], out right) &&
                    int.TryParse(vals[3], out bottom))
                {
                    // Values are read as left;top;right;bottom, so "0;0;10;20" gives width 10 and
                    // height 20.
                    rect = Rectangle.FromLTRB(left, top, right, bottom);
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }
        
        public static string StripNonNumeric(string text)
        {
            // Keeps only the leading digits: "12px" gives "12" and "px12" gives an empty string.
            if (!string.IsNullOrEmpty(text))
                return text.Substring(0, FirstIndexOfAlpha(text));
            else return string.Empty;
        }
        
        public static string TitleCase(string text)
        {
            Regex r = new Regex(@"\b(\w)(\w+)?\b", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            if (text != null)
                return r.Replace(text.ToLower(), ReplaceM);
            return null;
        }
        
        private static string ReplaceM(Match m)
        {
            return m.Groups[1].Value.ToUpper() + m.Groups[2].Value;
        }
        
        public static string Unwrap(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            return text.Replace("\r\n", "");
        }       
        
        public static string MacroReplace(string bit, Dictionary<string, string> macros)
        {
            string returnvalue = bit;
            foreach (KeyValuePair<string, string> macro in macros)
                if (macro.Value != null)
                    returnvalue = Regex.Replace(returnvalue, macro.Key, macro.Value);
            return returnvalue;
        }
        
        public static Dictionary<string, string> Macro(string replace, string with)
        {
            return new Dictionary<string,string>(){{replace, with}};
        }
        
        public static Dictionary<string, string> Macro(string replace, string with, string replace2, string with2)
        {
            return new Dictionary<string,string>(){{replace, with}, {replace2, with2}};
        }
        
        public static string Wrap(string str, int chars)
        {
            // Each captured piece holds up to chars characters plus the rest of any word that
            // crosses that limit, so a line can run longer than chars. With 4, "aaa bbb ccc" gives
            // "aaa bbb" and "ccc". Split also returns empty strings between matches, and the loop
            // drops them.
            string[] linez = Regex.Split(str, String.Format(@"(.{{0,{0}}}\S*)\s*", chars));
            StringBuilder data = new StringBuilder();
            foreach (string z in linez)
                if (z.Length > 0) data.AppendLine(z);
            return data.ToString();
        }
        
        public static string StripXMLComments(string s)
        {
            // Lazy and spanning newlines, so each comment ends at its own first closing marker.
            return Regex.Replace(s, @"<!--([\s\S]*?)-->", "");
        }
        
        public static bool IsGuid(string toTest)
        {
            return !string.IsNullOrEmpty(toTest) && isGuid.IsMatch(toTest);
        }
        
        public static bool IsEmptyGuid(string toTest)
        {
            // Exact text comparison, so a braced form does not match.
            return toTest == "00000000-0000-0000-0000-000000000000";
        }
        
        public static bool IsValidIP(string addr)
        {
            String pattern = @"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$";
            Regex r = new Regex(pattern);
            bool isip = false;
            if(string.IsNullOrEmpty(addr)) { isip = false; }
            else { isip = r.IsMatch(addr, 0);  }
            return isip;
        }
        
        public static string Shorten(string toShorten, int threshHold)
        {
            string shortened = toShorten;
            if (toShorten.Length > threshHold)
            {
                int len = toShorten.Length;
                // Keeps threshHold/2 characters from each end around "...": "abcdefghij" with 4
                // gives "ab...ij". An odd threshold of 5 still keeps 2 at each end.
                shortened = toShorten.Substring(0, threshHold/2) + "..." + toShorten.Substring(len - (threshHold/2), threshHold/2);
            }
            return shortened;
        }
        
        public static string SanitizeUsername(string username)
        {
            // Every character that is not a letter, digit or underscore becomes "_": "a.b c" gives
            // "a_b_c".
            return Regex.Replace(username, @"([\W])", "_");
        }
        
        public static string PlusMinus(int value)
        {
            // Zero has no sign; 5 gives "+5" and -5 gives "-5".
            string returnvalue = "0";
            if (value > 0)
                returnvalue = "+" + value.ToString();
            else if (value < 0)
                returnvalue = "-" + Math.Abs(value).ToString();
            return returnvalue;
        }

        public static int FirstIndexOfAlpha(string value)
        {
            if (string.IsNullOrEmpty(value))
                return 0;
            for (int i = 0; i < value.Length; i++)
                if (!Char.IsDigit(value, i))
                    return i;
            return value.Length;
        }

        public static bool IsNumeric(string s)
        {
            bool result = false;
            // An empty string gives false, as result only becomes true inside the loop.
            // char.IsNumber also accepts Unicode numeric characters beyond 0 to 9.
            foreach (char c in s)
            {
                if (char.IsNumber(c))
                    result = true;
                else
                {
                    result = false;
                    break;
                }
            }
            return result;
        }
        
        public static string ToBytes(ulong value)
        {
            string returnvalue = string.Empty;
            // Decimal units with strict comparisons and truncating division: 1500000 gives "1 MB",
            // 999999 gives "999 kB", and exactly 1000 gives "1000 B".
            if (value > 1000000000000)
            {
                ulong gp = (value / 1000000000000);
                returnvalue = gp.ToString() + " TB";
            }
            else if (value > 1000000000)
            {
                ulong gp = (value / 1000000000);
                returnvalue = gp.ToString() + " GB";
            }
            else if (value > 1000000)
            {
                ulong gp = (value / 1000000);
                returnvalue = gp.ToString() + " MB";
            }
            else if (value > 1000)
                returnvalue = (value / 1000).ToString() + " kB";
            else returnvalue = value.ToString() + " B"; 
           return returnvalue;
        }

        public static String ToFriendlyTime(TimeSpan span, string day, string hour, string minute, string second)
        {
            // Zero parts are skipped and milliseconds are ignored. With labels d and m, 1 day 5
            // minutes gives "1 d 5 m " with a trailing space, and a span under one second gives an
            // empty string.
            String returnvalue = string.Empty;
            if (span.Days > 0)
                returnvalue += span.Days + " " + day + " ";
            if (span.Hours > 0)
                returnvalue += span.Hours + " " + hour + " ";
            if (span.Minutes > 0)
                returnvalue += span.Minutes + " " + minute + " ";
            if (span.Seconds > 0)
                returnvalue += span.Seconds + " " + second;
            return returnvalue;
        }

        internal static string Random(int length)
        {
            StringBuilder builder = new StringBuilder();
            Random random = new Random();
            for (int i = 0; i < length; i++)
            {
                // 65 + floor(26 × a value in [0, 1)) gives codes 65 to 90, the uppercase letters A
                // to Z.
                builder.Append(Convert.ToChar(Convert.ToInt32(Math.Floor(26 * random.NextDouble() + 65))));
            }
            return builder.ToString();
        }

        public static string StripHTML(string text)
        {
            string nohtml = string.Empty;
            if (!string.IsNullOrEmpty(text))
                nohtml = Regex.Replace(text, HTML_TAGS, string.Empty);
            return nohtml;
        }

        public static string Hyphenate(string s, int interval)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < s.Length; i+= interval)
            {
                // A hyphen follows each full block except the last: with 4, "ABCDEFGH" gives
                // "ABCD-EFGH" and "ABCDEFGHI" gives "ABCD-EFGH-I".
                if (i + interval < s.Length)
                {
                    builder.Append(s.Substring(i, interval));
                    builder.Append("-");
                }
                else
                {
                    builder.Append(s.Substring(i, s.Length - i));
                }
            }
            return builder.ToString();
        }
        
        public static string DeHyphenate(string s)
        {
            if (!string.IsNullOrEmpty(s))
                return s.Replace("-", string.Empty);
            return string.Empty;
        }

        public static bool TryParseSplitInt(string s, out int a, out int b, string delim)
        {
            bool result = false;
            a = -1; b = -1;
            if (!string.IsNullOrEmpty(s))
            {
                // Repeated delimiters collapse, so "3xx7" with "x" gives 3 and 7. A failed parse
                // sets that output to 0, and b stays -1 if a fails first.
                string[] splits = s.Split(new string[] { delim }, StringSplitOptions.RemoveEmptyEntries);
                if (splits.Length == 2 && int.TryParse(splits[0], out a) && int.TryParse(splits[1], out b))
                    result = true;
            }
            return result;
        }

        public static string ToString(byte[] data)
        {
            StringBuilder builder = new StringBuilder(data.Length * 2);
            foreach (byte b in data)
            {
                // Two lowercase hex digits per byte, so {0xAB, 0x01} gives "ab01".
                builder.AppendFormat("{0:x2}", b);
            }
            return builder.ToString();
        }

        public static string Metricize(int value)
        {
            return Metricize(value, MetricizeOptions.IncludeDecimals);
        }

        public enum MetricizeOptions { IncludeDecimals, NoDecimals }

        public static string Metricize(int value, MetricizeOptions options)
        {
            string result = "";
            if (value < 1000)
                result = value.ToString();
            else if (value < 10000)
            {
                string format = "0.0";
                double val = value / 1000.0;
                // A tenths digit of 0 drops the decimal: 1500 gives "1.5K" and 2049 gives "2K".
                if (Math.Floor(val * 10) % 10 == 0 || options == MetricizeOptions.NoDecimals)
                    format = "0";
                result = val.ToString(format) + "K";
            }
            else
            {
                if (value < 1000000)
                {
                    double val = value / 1000.0;
                    // Rounded to whole thousands: 12345 gives "12K".
                    result = val.ToString("0") + "K";
                }
                else if (value < 10000000)
                {
                    string format = "0.0";
                    double val = value / 1000000.0;
                    // Same rule in millions: 2500000 gives "2.5M".
                    if (Math.Floor(val * 10) % 10 == 0 || options == MetricizeOptions.NoDecimals)
                        format = "0";
                    result = val.ToString(format) + "M";
                }
                else
                {
                    result = (value / 1000000.0).ToString("0") + "M";
                }
            }
            return result;
        }
        
        public static string Bracketize(string p)
        {
            return "(" + p + ")";
        }

        public static bool IsWhiteSpace(string value)
        {
            bool result = true;
            // An empty string gives true, as the loop never runs.
            foreach (char c in value)
            {
                if (!Char.IsWhiteSpace(c))
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        public static bool IsValidEmailAddress(string address)
        {
            bool result = false;
            if (Regex.IsMatch(address, EMAIL_PATTERN, RegexOptions.IgnoreCase))
            {
                result = true;
            }
            return result;
        }
    }
}
