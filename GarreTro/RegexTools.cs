/*
 * Adds string extension methods that test a regex against the text and return the whole match or
 * capture-group values through out parameters. Every overload ends in the RegexCaptures overload
 * that takes a Regex and both outputs. That overload asks PerformMatch for the first match and
 * requires it to have at least the requested number of groups besides group 0. Overloads taking a
 * pattern string build a new Regex on each call. On failure the outputs are empty strings or an
 * empty list, and false is returned.
 */
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace GarreTro
{
    public static class RegexTools
    {
        /// <summary>
        /// Group indexes by name, with 0 for the whole matched text.
        /// </summary>
        private enum Captures
        {
            AnyCaptures = -1,
            MatchedText = 0,
            Capture1 = 1,
            Capture2 = 2,
            Capture3 = 3,
            Capture4 = 4,
            Capture5 = 5,
            Capture6 = 6,
            Capture7 = 7,
            Capture8 = 8,
            Capture9 = 9,
            Capture10 = 10,
        }
        #region RegexMatch
        /// <summary>
        /// Only whether a first match exists matters here; the matched text is discarded.
        /// </summary>
        public static bool RegexMatch(this string inputText, string pattern)
        {
            return inputText.RegexMatch(pattern, out _);
        }
        public static bool RegexMatch(this string inputText, Regex patternRegex)
        {
            return inputText.RegexMatch(patternRegex, out _);
        }
        /// <summary>
        /// A null pattern makes the Regex constructor throw instead of returning false.
        /// </summary>
        public static bool RegexMatch(this string inputText, string pattern, out string matchText)
        {
            return inputText.RegexMatch(new Regex(pattern), out matchText);
        }
        /// <summary>
        /// A minimum of zero captures means any successful match counts.
        /// </summary>
        public static bool RegexMatch(this string inputText, Regex patternRegex, out string matchText)
        {
            if (inputText.RegexCaptures(patternRegex, out matchText, out _, 0))
                return true;
            matchText = string.Empty;
            return false;
        }
        #endregion
        #region RegexMatchCapture
        public static bool RegexMatchCapture(this string inputText, string pattern,
            out string matchText, out string capture)
        {
            return inputText.RegexMatchCapture(new Regex(pattern), out matchText, out capture);
        }
        public static bool RegexMatchCapture(this string inputText, Regex patternRegex,
            out string matchText, out string capture)
        {
            List<string> captures;

            // At least one group is required, so a pattern without parentheses returns false even
            // when it matches. captures[0] holds group 1, which is empty text if that group took
            // no part in the match.
            if (inputText.RegexCaptures(patternRegex, out matchText, out captures, 1))
            {
                capture = captures[0];
                return true;
            }
            matchText = string.Empty;
            capture = string.Empty;
            return false;
        }
        #endregion
        #region RegexCapture
        public static bool RegexCapture(this string inputText, string pattern, out string capture)
        {
            return inputText.RegexCapture(new Regex(pattern), out capture);
        }
        public static bool RegexCapture(this string inputText, Regex patternRegex, out string capture)
        {
            List<string> captures;

            // Works like RegexMatchCapture without the matched text, and the out value is empty on
            // any failure.
            if (inputText.RegexCaptures(patternRegex, out captures, 1))
            {
                capture = captures[0];
                return true;
            }
            capture = string.Empty;
            return false;
        }
        public static bool RegexCapture(this string inputText, string pattern, out string capture1,
            out string capture2)
        {
            return inputText.RegexCapture(new Regex(pattern), out capture1, out capture2);
        }
        public static bool RegexCapture(this string inputText, Regex patternRegex, out string capture1,
            out string capture2)
        {
            List<string> captures;

            // For example, the pattern (\d+)-(\d+) on "a 12-34" gives "12" and "34", while a
            // pattern with only one group returns false.
            if (inputText.RegexCaptures(patternRegex, out captures, 2))
            {
                capture1 = captures[0];
                capture2 = captures[1];
                return true;
            }
            capture1 = string.Empty;
            capture2 = string.Empty;
            return false;
        }
        public static bool RegexCapture(this string inputText, string pattern, out string capture1,
            out string capture2, out string capture3)
        {
            return inputText.RegexCapture(new Regex(pattern), out capture1, out capture2, out capture3);
        }
        public static bool RegexCapture(this string inputText, Regex patternRegex, out string capture1,
            out string capture2, out string capture3)
        {
            List<string> captures;

            // Three groups are needed; any groups past the third are matched but not returned.
            if (inputText.RegexCaptures(patternRegex, out captures, 3))
            {
                capture1 = captures[0];
                capture2 = captures[1];
                capture3 = captures[2];
                return true;
            }
            capture1 = string.Empty;
            capture2 = string.Empty;
            capture3 = string.Empty;
            return false;
        }
        #endregion
        #region RegexCaptures
        /// <summary>
        /// matches receives only the group values, without group 0.
        /// </summary>
        public static bool RegexCaptures(this string inputText, string pattern, out List<string> matches,
            int minCaptures = 0)
        {
            return inputText.RegexCaptures(pattern, out _, out matches, minCaptures);
        }
        public static bool RegexCaptures(this string inputText, Regex patternRegex,
            out List<string> matches, int minCaptures = 0)
        {
            return inputText.RegexCaptures(patternRegex, out _, out matches, minCaptures);
        }
        public static bool RegexCaptures(this string inputText, string pattern,
            out string matchText, out List<string> captures, int minCaptures = 0)
        {
            return inputText.RegexCaptures(new Regex(pattern), out matchText, out captures, minCaptures);
        }
        public static bool RegexCaptures(this string inputText, Regex patternRegex,
            out string matchText, out List<string> captures, int minCaptures = 0)
        {
            Match match;

            matchText = string.Empty;
            captures = new List<string>();
            // Groups counts group 0 as well, hence the plus one: asking for 2 captures needs a
            // Groups.Count of at least 3. Groups beyond the minimum are still added to the list.
            if (PerformMatch(inputText, patternRegex, minCaptures + 1, out match))
            {
                matchText = match.Value;
                bool first = true;
                // The list keeps group-number order, so captures[i] is the value of group i+1.
                foreach (Group group in match.Groups)
                {
                    if (first)
                        first = false;   // Capture 0 is always the matched text.
                    else
                        captures.Add(group.Value);
                }
                return true;
            }
            return false;
        }
        private static bool PerformMatch(string inputText, string pattern, int groupCount, out Match m)
        {
            return PerformMatch(inputText, new Regex(pattern), groupCount, out m);
        }
        private static bool PerformMatch(string inputText, Regex patternRegex, int groupCount, out Match m)
        {
            // A null regex yields a null match and false, while a null input is passed on to
            // Regex.Match, which throws.
            m = patternRegex?.Match(inputText);
            return m != null && m.Success && m.Groups.Count >= groupCount;
        }
        #endregion
    }
}
