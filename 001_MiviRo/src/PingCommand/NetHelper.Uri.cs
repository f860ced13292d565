using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace MiviRo.Net {
    public class NetHelper {
        public static Dictionary<string, string> ParseNameValuePairs(string nvp) {
            Dictionary<string, string> dict = new Dictionary<string, string>();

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
                dict.Add(name, value);
            }

            return dict;
        }
        public static DateTime ParseHttpDateTime(string s) {
            return DateTime.ParseExact(s, "ddd MMM d H:m:s UTC yyyy", null);
        }
        public static string UnescapeDataString(string s) {
            string t = Uri.UnescapeDataString(s);
            t = t.Replace('+', ' ');
            return t;
        }
    }
}
