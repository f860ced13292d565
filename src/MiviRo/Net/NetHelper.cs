/*
 * Helpers for parsing name=value strings, fixed-format date text and form-encoded text.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace MiviRo.Net {
    public class NetHelper {
        public static Dictionary<string, string> ParseNameValuePairs(string nvp) {
            Dictionary<string, string> dict = new Dictionary<string, string>();

            // The name is word characters plus any trailing spaces, and the value is everything up
            // to the next '&', leading spaces included: "a=1&b = 2" maps "a" to "1" and "b " to "
            // 2". Values are not unescaped, and a repeated name keeps its last value.
            Regex re = new Regex(@"(\w+\s*)=(\s*[^&]+)",
                                RegexOptions.IgnoreCase
                                | RegexOptions.Multiline
                                | RegexOptions.Compiled
                                | RegexOptions.IgnorePatternWhitespace
                                | RegexOptions.CultureInvariant
                            );
            MatchCollection matches = re.Matches(nvp);
            for (int i = 0; i < matches.Count; i++) {
                String name = matches[i].Groups[1].Value;
                String value = matches[i].Groups[2].Value;
                if (value == null)
                    value = String.Empty;
                dict[name] = value;
            }

            return dict;
        }
        public static DateTime ParseHttpDateTime(string s) {
            // Throws FormatException unless the text matches this layout exactly, with a literal
            // UTC before the year.
            return DateTime.ParseExact(s, "ddd MMM d H:m:s UTC yyyy", System.Globalization.CultureInfo.InvariantCulture);
        }
        public static string UnescapeDataString(string s) {
            // '+' becomes a space before percent-decoding, so an encoded "%2B" still yields '+':
            // "a+b%2Bc" gives "a b+c".
            string t = s.Replace('+', ' ');
            t = Uri.UnescapeDataString(t);
            return t;
        }
    }
}
