/* This file contains a static utility class. */

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

namespace GarreTro
{
#pragma warning disable IDE1006, RCS1046
    public static class StringTools
    {
        public static string WildcardToRegex(string pattern)
        {
            // Regex.Escape turns '*' and '?' into "\*" and "\?", which are then swapped for a lazy
            // ".*?" and a single "."; "*.txt" becomes "^.*?\.txt$", and each ';' becomes "$;^", so
            // "a;b" yields "^a$;^b$".
            string escaped = Regex.Escape(pattern).
                               Replace("\\*", ".*?").
                               Replace("\\?", ".").
                               Replace(";", "$;^");
            if (escaped.EndsWith(".+?"))
            {
                escaped = escaped.Remove(escaped.Length - 3, 3);
                escaped += ".*";
            }
            return $"^{escaped}$";
        }

        public static string BreakLine(char lineChar = '-', int length = 25, string msg = null, int indent = 3, bool limitMsgLen = true)
        {
            // Negative sizes are clamped to 0 rather than rejected.
            if (length < 0) length = 0;
            if (indent < 0) indent = 0;

            // Without the limit, length is ignored: the result is indent copies of lineChar, then
            // a space and msg if given, so BreakLine('=', 25, "Hi", 2, false) gives "== Hi".
            if (!limitMsgLen)
            {
                StringBuilder sb = new StringBuilder(new string(lineChar, indent));
                if (!string.IsNullOrWhiteSpace(msg))
                {
                    if (indent > 0) sb.Append(' ');
                    sb.Append(msg);
                }
                return sb.ToString();
            }
            else
            {
                // With the limit, msg wrapped in spaces overwrites the line from position indent
                // and the total length stays fixed; length 25, indent 3 and msg "Title" give
                // "---", " Title " and 15 more dashes.
                string line = new string(lineChar, length);
                if (!string.IsNullOrWhiteSpace(msg))
                {
                    StringBuilder sb = new StringBuilder();
                    // With indent 0 there is no leading space, so the message starts at the first
                    // character.
                    if (indent > 0) sb.Append(' ');
                    sb.Append(msg);
                    sb.Append(' ');
                    string newMsg = sb.ToString();
                    // When indent is at or past the end of the line, msg is dropped and the plain
                    // line returned.
                    if (indent < line.Length)
                    {
                        int msgLen = newMsg.Length;
                        int end = indent + msgLen;
                        // Example: length 10, indent 3, msg "Long title": newMsg is 12 characters,
                        // end is 15, excess is 5, so newMsg is cut to " Long t" and fills
                        // positions 3 to 9.
                        int excess = end - line.Length;
                        if (excess > 0)
                        {
                            newMsg = newMsg.Remove(newMsg.Length - excess);
                            msgLen -= excess;
                        }
                        // Removing and inserting the same number of characters keeps the line
                        // exactly length characters long.
                        line = line.Remove(indent, msgLen).Insert(indent, newMsg);
                    }
                }
                return line;
            }
        }

        /// <summary>
        /// The break line is appended directly, with no newline in between.
        /// </summary>
        public static string AddBreakLine(this string thisStr, char lineChar = '-', int length = 25, string msg = null, int indent = 3, bool limitMsgLen = true) =>
            thisStr + BreakLine(lineChar, length, msg, indent, limitMsgLen);

        [Obsolete("'StringTools.QuotedPath' is obsolete. Please use 'PathTools.QuotedPath' instead.")]
        public static string QuotedPath(string path) => PathTools.QuotedPath(path);

        [Obsolete("'StringTools.MakeSafeName' is obsolete. Please use 'PathTools.MakeSafeName' instead.")]
        public static string MakeSafeName(string baseName) => PathTools.MakeSafeName(baseName);

        [Obsolete("'StringTools.GetExePath' is obsolete. Please use 'PathTools.GetExePath' instead.")]
        public static string GetExePath() => PathTools.GetExePath();

        [Obsolete("'StringTools.GetExeName' is obsolete. Please use 'PathTools.GetExeName' instead.")]
        public static string GetExeName() => PathTools.GetExeName();

        [Obsolete("'StringTools.GetExeNameNoExt' is obsolete. Please use 'PathTools.GetExeNameNoExt' instead.")]
        public static string GetExeNameNoExt() => PathTools.GetExeNameNoExt();

        [Obsolete("'StringTools.GetExeNameNewExt' is obsolete. Please use 'PathTools.GetExeNameNewExt' instead.")]
        public static string GetExeNameNewExt(string extension) => PathTools.GetExeNameNewExt(extension);

        [Obsolete("'StringTools.GetExeDir' is obsolete. Please use 'PathTools.GetExeDir' instead.")]
        public static string GetExeDir() => PathTools.GetExeDir();

        [Obsolete("'StringTools.GetExeWithNewExt' is obsolete. Please use 'PathTools.GetExeWithNewExt' instead.")]
        public static string GetExeWithNewExt(string extension) => PathTools.GetExeWithNewExt(extension);

        [Obsolete("'StringTools.GetCurDir' is obsolete. Please use 'PathTools.GetCurDir' instead.")]
        public static string GetCurDir() => PathTools.GetCurDir();

        [Obsolete("'StringTools.GetProgramFilesPath' is obsolete. Please use 'EnvPaths.ProgramFilesPath' instead.")]
        public static string GetProgramFilesPath() => PathTools.GetProgramFilesPath();

        [Obsolete("'StringTools.AddTrailingSlash' is obsolete. Please use 'PathTools.AddTrailingSlash' instead.")]
        public static string AddTrailingSlash(string path) => PathTools.AddTrailingSlash(path);

        [Obsolete("'StringTools.RemoveTrailingSlash' is obsolete. Please use 'PathTools.RemoveTrailingSlash' instead.")]
        public static string RemoveTrailingSlash(string path) => PathTools.RemoveTrailingSlash(path);


        [Obsolete("'StringTools.JoinPath' is obsolete. Please use 'PathTools.Join' instead.")]
        public static string JoinPath(string first, string next, params string[] args) => PathTools.Join(first, next, args);

        [Obsolete("'StringTools.JoinPathNX' is obsolete. Please use 'PathTools.JoinNX' instead.")]
        public static string JoinPathNX(string first, string next, params string[] args) => PathTools.JoinNX(first, next, args);

        [Obsolete("'StringTools.JoinPathSelectable' is obsolete. Please use 'PathTools.JoinSelectable' instead.")]
        public static string JoinPathSelectable(bool unix, string first, string next, params string[] args) =>
             PathTools.JoinSelectable(unix, first, next, args);

        // Joint any number of strings that represent a directory of path
        // adding the first character provided as a separator.
        // the resulting string will have only one separator between each component.
        // if the joint character is a forward or backward slash the directory name will be
        // appropriately adjusted for relative references, i.e. “.” means the current 
        // directory, “..” means the parent directory and “dirName\” or “dirName/”
        // means a subdirectory of the current directory.

        public static string JoinToElement(this string first, string joint, string second, params string[] args) =>
            JoinElements(joint, first, second, args);

        /// <summary>
        /// Folds left to right, so separator cleanup and '..' handling apply again at every seam
        /// against the accumulated result.
        /// </summary>
        public static string JoinElements(string joint, string first, string second, params string[] args)
        {
            string result = JoinElement(joint, first, second);
            foreach (string a in args)
            {
                result = JoinElement(joint, result, a);
            }
            return result;
        }

        /// <summary>
        /// Each pass also trims, so whitespace between repeated joints goes too: with joint "\", "\
        /// \x" becomes "x".
        /// </summary>
        private static void ClearJointFromStart(ref string element, string joint)
        {
            while (element.StartsWith(joint))
            {
                element = element.Remove(0, joint.Length).Trim();
            }
        }

        /// <summary>
        /// Mirror of ClearJointFromStart for the end of the element.
        /// </summary>
        private static void ClearJointFromEnd(ref string element, string joint)
        {
            while (element.EndsWith(joint))
            {
                element = element.Remove(element.Length - joint.Length).Trim();
            }
        }

        /// <summary>
        /// Add a strings that represent a path element 'forcing'
        /// being no more that one '\' or '/' separating each element.
        /// </summary>
        /// <param name="joint">What to add between each element.</param>
        /// <param name="first">Current path</param>
        /// <param name="last">Next path element</param>
        /// <returns>A new string with the path elements joined with one separator.</returns>
        internal static string JoinElement(string joint, string first, string last)
        {
            // Only a single slash or backslash as joint enables the '.' and '..' handling; any
            // other joint, such as ";" for environment paths, is plain concatenation.
            bool forcePath = (joint == "/" || joint == "\\");
            string str1 = first;
            string str2 = last;


            // A blank side returns the other side untouched, without trimming or cleanup; if both
            // are blank, the second is returned as it is, possibly null.
            if (string.IsNullOrWhiteSpace(str1))
            {
                return str2;
            }
            else if (string.IsNullOrWhiteSpace(str2))
            {
                return str1;
            }

            str1 = str1.Trim();
            str2 = str2.Trim();

            // Only the seam is cleaned: separators at the start of first or the end of last stay,
            // so with "\" the pair "\a\" and "b\" gives "\a\b\".
            ClearJointFromEnd(ref str1, joint);
            ClearJointFromStart(ref str2, joint);

            if (forcePath)
            {
                // AdjustPathElements rewrites str1 and str2 in place; a non-blank return is
                // already the whole result, otherwise the adjusted pieces are concatenated below.
                var result = AdjustPathElements(ref str1, ref str2, joint);
                if (!string.IsNullOrWhiteSpace(result))
                    return result;
            }
            return str1 + joint + str2;
        }

        private static string AdjustPathElements(ref string str1, ref string str2, string joint)
        {
            // Stripping the other slash style too means "a/" joined to "\b" with joint "\" still
            // gives "a\b".
            string altJoint = joint == "\\" ? "/" : "\\";

            ClearJointFromEnd(ref str1, altJoint);
            ClearJointFromStart(ref str2, altJoint);

            // adjust first part
            do
            {
                // A trailing "\." or "/." on the first part is dropped; a trailing "\.." or "/.."
                // is dropped together with the component before it, so "C:\a\b\.." becomes "C:\a".
                if (str1.EndsWith("\\.") || str1.EndsWith("/."))
                {
                    str1 = str1.Substring(0, str1.Length - 2);
                }
                else if (str1.EndsWith("\\..") || str1.EndsWith("/.."))
                {
                    str1 = str1.Substring(0, str1.Length - 3);
                    int idx = str1.LastIndexOfAny("/\\".ToCharArray());
                    if (idx >= 0)
                        str1 = str1.Remove(idx);
                }

                // A leading "./" or ".\" is dropped and the loop runs again, so "./../x" is
                // handled one step at a time.
                if (str2.StartsWith(".\\") || str2.StartsWith("./"))
                {
                    str2 = str2.Substring(2);
                    continue;
                }

                // Each leading "..\" or "../" removes one component from the first part: "C:\a\b"
                // with "..\c" leaves "C:\a" and "c", which join to "C:\a\c".
                if (str2.StartsWith("..\\") || str2.StartsWith("../"))
                {
                    str2 = str2.Substring(3);
                    // Only text from the last separator on can be removed; a first part with no
                    // separator stays whole, so "a" joined with "..\c" gives "a\c".
                    int idx = str1.LastIndexOfAny("/\\".ToCharArray());
                    if (idx >= 0)
                        str1 = str1.Remove(idx);
                }
                else
                {
                    // A second part that is exactly ".." leaves no name to append, so the
                    // shortened first part is returned directly: "C:\a\b" with ".." gives "C:\a".
                    if (str2 == "..")
                    {
                        str2 = null;
                        int idx = str1.LastIndexOfAny("/\\".ToCharArray());
                        if (idx >= 0)
                            str1 = str1.Remove(idx);
                        return str1;
                    }
                    break;
                }
            } while (true);
            // null tells JoinElement to concatenate the adjusted str1 and str2 itself.
            return null;
        }

        public static string JoinToEnvPath(this string first, string next, params string[] args) =>
            JoinEnvPath(first, next, args);

        /// <summary>
        /// ';' is not a path joint, so only blank skipping and seam cleanup apply: "A;" and ";B"
        /// give "A;B".
        /// </summary>
        public static string JoinEnvPath(string first, string next, params string[] args) =>
            JoinElements(";", first, next, args);

        public static void SortNatural(this List<string> list, bool descending = false)
        {
            // List.Sort is not stable, so strings that compare equal, such as "a1" and "a01", may
            // end up in either order.
            list.Sort((x, y) => NaturalCompareCase(x, y, descending));
        }

        public static void SortNaturalNoCase(this List<string> list, bool descending = false)
        {
            list.Sort((x, y) => NaturalCompareNoCase(x, y, descending));
        }

        public static int NaturalCompareCaseTo(this string str1, string str2, bool descending = false) =>
            NaturalCompare(str1, str2, false, descending);

        public static int NaturalCompareCase(string str1, string str2, bool descending = false) =>
            NaturalCompare(str1, str2, false, descending);

        public static int NaturalCompareNoCaseTo(this string str1, string str2, bool descending = false) =>
            NaturalCompare(str1, str2, true, descending);

        public static int NaturalCompareNoCase(string str1, string str2, bool descending = false) =>
            NaturalCompare(str1, str2, true, descending);

        public static int NaturalCompareTo(this string str1, string str2, bool ignoreCase, bool descending = false) =>
            NaturalCompare(str1, str2, ignoreCase, descending);

        public static int NaturalCompare(string str1, string str2, bool ignoreCase, bool descending = false)
        {
            int result = 0;

            int pos1 = 0;
            int pos2 = 0;

            // null sorts before any string, and two nulls are equal.
            if (str1 == null && str2 == null)
            {
                result = 0;
            }
            else if (str1 == null && str2 != null)
            {
                result = -1;
            }
            else if (str1 != null && str2 == null)
            {
                result = 1;
            }
            else
            {
                // The loop runs only while the strings are equal so far; both positions advance
                // together, and a whole digit run counts as one step.
                for (; result == 0; pos1++, pos2++)
                {
                    if (pos1 >= str1.Length ||
                        pos2 >= str2.Length)
                    {
                        // When either string runs out, the longer remainder sorts later: "a1" and
                        // "a1b" give (2-3)-(3-2) = -2. A digit run that ends the string leaves its
                        // position one past the end, so "a1" and "a01" give (2-3)-(3-4) = 0.
                        result = (str1.Length - pos1) - (str2.Length - pos2);
                        break;
                    }
                    char ch1 = str1[pos1];
                    char ch2 = str2[pos2];
                    // Only ASCII '0' to '9' start a number; other digits compare as plain
                    // characters.
                    bool uint1 = (ch1 >= '0' && ch1 <= '9');
                    bool uint2 = (ch2 >= '0' && ch2 <= '9');
                    // Example: "file2" and "file10" reach position 4 with runs 2 and 10, so the
                    // result is negative although '2' is greater than '1' as a character.
                    if (uint1 && uint2)
                    {
                        long number1 = 0;
                        for (; pos1 < str1.Length; pos1++)
                        {
                            char ch = str1[pos1];
                            if (ch >= '0' && ch <= '9')
                                number1 = number1 * 10 + (ch - '0');
                            else
                            {
                                // Stepping back one puts the position on the last digit, so the
                                // outer loop's increment lands on the first non-digit.
                                pos1--;
                                break;
                            }
                        }
                        long number2 = 0;
                        for (; pos2 < str2.Length; pos2++)
                        {
                            char ch = str2[pos2];
                            if (ch >= '0' && ch <= '9')
                                number2 = number2 * 10 + (ch - '0');
                            else
                            {
                                pos2--;
                                break;
                            }
                        }
                        // Leading zeros do not count, so "a01" and "a1" compare equal up to this
                        // point. The runs are held as long, so 14-digit time stamps compare right.
                        result = number1.CompareTo(number2);
                    }
                    else
                    {
                        if (ignoreCase)
                        {
                            // Case folding uses Char.ToUpper, which follows the current culture.
                            ch1 = Char.ToUpper(ch1);
                            ch2 = Char.ToUpper(ch2);
                        }
                        // The result is a raw character difference, not only -1, 0 or 1, so only
                        // its sign carries meaning; descending flips that sign.
                        result = ch1 - ch2;
                    }
                }
            }

            return descending ? -result : result;
        }

        /// <summary>
        /// Removes the surrounding quotes from an item. If the item is not
        /// quoted, it is returned unaltered. If the item is quoted:
        /// 1. The string can have a preceding 'L' (uppercase L) character. And the
        /// returned string is not quoted.
        /// 2. The string can be surrounded by double or single quotes, which are removed.
        /// 3. The quoted string can contain embedded quotes of the same as the outer
        /// quote character.
        /// </summary>
        public static string RemoveQuotes(string item, bool trimInside)
        {
            if (item == null) return null;
            // Fewer than two characters cannot hold a pair of quotes.
            if (item.Length < 2) return item;

            int len = item.Length;
            char chInit = item[0];
            char chSec = item[1];
            char chLast = item[len - 1];

            // Two characters not opening with a quote return here, which also keeps L" from
            // reaching the cut below with start 2 and length -1.
            if (len == 2 && chInit != '"' && chInit != '\'')
            {
                return item;
            }

            bool bDoubleQuote = false;
            bool bSingleQuote = false;

            // The closing character picks the quote kind, and the opening one, or the one after an
            // 'L', must match it; a mixed pair is left unchanged.
            if (chLast == '\"')
            {
                if (chInit == 'L')
                {
                    if (chSec == '\"')
                        bDoubleQuote = true;
                }
                else if (chInit == '\"')
                    bDoubleQuote = true;
            }
            else if (chLast == '\'')
            {
                if (chInit == 'L')
                {
                    if (chSec == '\'')
                        bSingleQuote = true;
                }
                else if (chInit == '\'')
                    bSingleQuote = true;
            }

            if (bDoubleQuote || bSingleQuote)
            {
                // Example: L"abc" has pos 2 and len2 6-2-1 = 3, giving abc, and a bare pair of
                // quotes gives an empty string.
                int pos = (chInit == 'L' ? 2 : 1);
                int len2 = len - pos - 1;
                item = item.Substring(pos, len2);

                // if the string had surrounding quotes, trim off the spaces
                // if needed, data might be embedded between the ends.
                if (trimInside)
                {
                    item = item.Trim();
                }
            }

            return item;
        }

        /// <summary>
        /// Case-insensitive: an optional 0x, x, h or &amp;#x prefix, hex digits in group 1 and an
        /// optional h or ; suffix, so "0x1F", "1Fh" and "&amp;#x41;" match, and so does plain "10".
        /// </summary>
        private static readonly Regex m_hexPattern = new Regex(@"^(?i)(?:0x|x|h|&#x)?([0-9a-f]+)(?:h|;)?$");
        public static bool IsHexNumber(this string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return false;
            return value.Trim().RegexMatch(m_hexPattern);
        }

        /// <summary>
        /// Blank or non-matching text gives 0, the same as a real zero.
        /// </summary>
        public static ulong HexToULong(this string hexStr)
        {
            if (!string.IsNullOrWhiteSpace(hexStr) &&
                hexStr.Trim().RegexCapture(m_hexPattern, out var resultStr))
            {
                return Convert.ToUInt64(resultStr, 16);
            }
            return 0;
        }

        public static uint HexToUInt(this string hexStr)
        {
            if (!string.IsNullOrWhiteSpace(hexStr) &&
                hexStr.Trim().RegexCapture(m_hexPattern, out var resultStr))
            {
                return Convert.ToUInt32(resultStr, 16);
            }
            return 0;
        }

        public static long HexToLong(this string hexStr)
        {
            if (!string.IsNullOrWhiteSpace(hexStr) &&
                hexStr.Trim().RegexCapture(m_hexPattern, out var resultStr))
            {
                // Convert with base 16 treats a full-width value as two's complement, so sixteen F
                // digits give -1 here.
                return Convert.ToInt64(resultStr, 16);
            }
            return 0;
        }

        public static int HexToInt(this string hexStr)
        {
            if (!string.IsNullOrWhiteSpace(hexStr) &&
                hexStr.Trim().RegexCapture(m_hexPattern, out var resultStr))
            {
                // Likewise eight F digits give -1 from Convert.ToInt32 with base 16.
                return Convert.ToInt32(resultStr, 16);
            }
            return 0;
        }

        /// <summary>
        /// This pattern matches m_uintPattern, but IsDigits does not trim, so " 12" fails here and
        /// passes IsUIntNumber.
        /// </summary>
        private static readonly Regex m_digPattern = new Regex(@"^([0-9]+)$");
        public static bool IsDigits(this string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return false;
            return value.RegexMatch(m_digPattern);
        }

        private static readonly Regex m_uintPattern = new Regex(@"^([0-9]+)$");
        public static bool IsUIntNumber(this string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return false;
            return value.Trim().RegexMatch(m_uintPattern);
        }

        /// <summary>
        /// Sign characters fail the unsigned pattern, so "-5" gives 0.
        /// </summary>
        public static ulong DecToULong(this string decStr)
        {
            if (!string.IsNullOrWhiteSpace(decStr) &&
                decStr.Trim().RegexMatch(m_uintPattern, out var resultStr))
            {
                return Convert.ToUInt64(resultStr, 10);
            }
            return 0;
        }

        public static uint DecToUInt(this string decStr)
        {
            if (!string.IsNullOrWhiteSpace(decStr) &&
                decStr.Trim().RegexMatch(m_uintPattern, out var resultStr))
            {
                return Convert.ToUInt32(resultStr, 10);
            }
            return 0;
        }

        /// <summary>
        /// Allows one optional leading '+' or '-'.
        /// </summary>
        private static readonly Regex m_intPattern = new Regex(@"^([-+]?[0-9]+)$");
        public static bool IsIntNumber(this string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return false;
            return value.Trim().RegexMatch(m_intPattern);

        }

        public static long DecToLong(this string decStr)
        {
            if (!string.IsNullOrWhiteSpace(decStr) &&
                decStr.Trim().RegexMatch(m_intPattern, out var resultStr))
            {
                return Convert.ToInt64(resultStr, 10);
            }
            return 0;
        }

        public static int DecToInt(this string decStr)
        {
            if (!string.IsNullOrWhiteSpace(decStr) &&
                decStr.Trim().RegexMatch(m_intPattern, out var resultStr))
            {
                return Convert.ToInt32(resultStr, 10);
            }
            return 0;
        }

        /// <summary>
        /// At least one digit must follow any decimal point: "1.5", ".5" and "-3" match, while "1."
        /// and "1e5" do not.
        /// </summary>
        private static readonly Regex m_fltPattern = new Regex(@"^([-+]?[0-9]*\.?[0-9]+)$");
        /// <summary>
        /// m_expPattern is declared below, but as a static field it is set before any method of the
        /// class runs.
        /// </summary>
        public static bool IsFPNumber(this string value, bool hasExponent = false)
        {
            if (string.IsNullOrWhiteSpace(value)) return false;
            else if (hasExponent)
                return value.Trim().RegexMatch(m_expPattern);
            else
                return value.Trim().RegexMatch(m_fltPattern);
        }

        /// <summary>
        /// The first alternative is the plain form and the second adds an optional exponent, so
        /// with hasExponent "1e5" and "-2.5E-3" also match.
        /// </summary>
        private static readonly Regex m_expPattern = new Regex(@"^([-+]?[0-9]*\.?[0-9]+)$|^([-+]?[0-9]*\.?[0-9]+(?:[eE][-+]?[0-9]+))?$");

        /// <summary>
        /// Spaces go only before the first character, not after each newline; zero or a negative
        /// indent returns value unchanged.
        /// </summary>
        public static string IndentedBy(this string value, int indent)
        {
            if (indent <= 0) return value;
            return new string(' ', indent) + value;
        }
    }
#pragma warning restore IDE1006, RCS1046
}
