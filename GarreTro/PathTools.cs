/*
 * Path helpers that quote a path containing whitespace, reduce a name to letters, digits and
 * underscores, derive names and folders from the entry assembly's location, and add or remove a
 * leading or trailing backslash. Every Join variant funnels into JoinSelectable, which folds the
 * extra arguments left to right through JoinPathElement. JoinPathElement hands each pair to
 * StringTools.JoinElement with '\' or '/' as the joint, so separator cleanup and '.' or '..'
 * handling happen there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace GarreTro
{
#pragma warning disable IDE1006, RCS1046
    public static class PathTools
    {
        public static string QuotedPath(string path)
        {
            int firstQuote = path.IndexOfAny(CharacterSetsChar.Quotes);
            int lastQuote = path.LastIndexOfAny(CharacterSetsChar.Quotes);
            int firstSpace = path.IndexOfAny(CharacterSetsChar.WhiteSpace);
            int lastSpace = path.LastIndexOfAny(CharacterSetsChar.WhiteSpace);

            // A path with no whitespace is never changed; a null path throws from IndexOfAny.
            if (firstSpace >= 0)
            {
                // Quotes are added when the path has no quote character at all, or when its first
                // quote lies after the first whitespace and its last quote before the last
                // whitespace; a path whose quote comes before its first space is left as is.
                if ((firstQuote > firstSpace && lastQuote < lastSpace && firstQuote >= 0) ||
                     lastQuote < 0)
                {
                    path = '"' + path + '"';
                }
            }
            return path;
        }

        public static string MakeSafeName(string baseName)
        {
            if (baseName == null || baseName.Length == 0) return "_";

            string cleanName = null;
            // replacing is true while inside a run of rejected characters, and rangeStartIdx marks
            // where the current clean run begins.
            bool replacing = false;
            int rangeStartIdx = 0;

            int idx;
            // Rejected characters are dropped, not replaced: "9a-b c" loses the leading '9', keeps
            // "a", skips '-', keeps "b", skips ' ', keeps "c", and gives "abc".
            for (idx = 0; idx < baseName.Length; ++idx)
            {
                char c = baseName[idx];
                bool validChar = Char.IsLetterOrDigit(c) || c == '_';

                // leading digits are not allowed; a digit inside the first clean run is kept
                if (cleanName == null && idx == rangeStartIdx && Char.IsDigit(c)) validChar = false;

                if (!validChar)
                {
                    if (!replacing)
                    {
                        if (idx > rangeStartIdx)
                        {
                            // A clean run is appended only when the first rejected character after
                            // it appears.
                            cleanName += baseName.Substring(rangeStartIdx, idx - rangeStartIdx);
                        }
                        replacing = true;
                    }

                    // skip the bad character
                    rangeStartIdx = idx + 1;
                }
                else
                {
                    if (replacing)
                    {
                        replacing = false;

                        // start of clean range
                        rangeStartIdx = idx;
                    }
                }
            }
            // Appends the last clean run, which reached the end of the string without a rejected
            // character to flush it.
            if (idx > rangeStartIdx)
            {
                cleanName += baseName.Substring(rangeStartIdx, idx - rangeStartIdx);
            }
            // When no character survives, as with "--" or "123", cleanName is never assigned and
            // null is returned, unlike the "_" given for null or empty input.
            return cleanName;
        }

        /// <summary>
        /// GetEntryAssembly is the process's entry assembly, so all the GetExe helpers describe
        /// that program's file.
        /// </summary>
        public static string GetExePath() =>
            Assembly.GetEntryAssembly().Location;

        public static string GetExeName() =>
            Path.GetFileName(GetExePath());

        public static string GetExeNameNoExt() =>
            Path.GetFileNameWithoutExtension(GetExePath());

        public static string GetExeNameNewExt(string extension)
        {
            string exePath = GetExePath();
            string nameOnly = Path.GetFileNameWithoutExtension(exePath);
            // TrimStart('.') lets "ini" and ".ini" both produce a name such as "app.ini"; the
            // folder is not included.
            return nameOnly + '.' + extension.TrimStart('.');
        }

        public static string GetExeDir() =>
            Path.GetDirectoryName(GetExePath());

        public static string GetExeWithNewExt(string extension)
        {
            string exePath = GetExePath();
            string exeDir = Path.GetDirectoryName(exePath);
            string nameOnly = Path.GetFileNameWithoutExtension(exePath);
            // Joined with '\' through Join, so a folder ending in a separator still gets exactly
            // one.
            return PathTools.Join(exeDir, nameOnly + '.' + extension.TrimStart('.'));
        }

        public static string GetCurDir() =>
            Directory.GetCurrentDirectory();

        [Obsolete("'PathTools.GetProgramFilesPath' is obsolete. Please use 'EnvPaths.ProgramFilesPath' instead.")]
        public static string GetProgramFilesPath()
        {
            // On a 64-bit OS this returns the x86 Program Files folder, otherwise the only Program
            // Files folder.
            if (Environment.Is64BitOperatingSystem)
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            }
            else
                return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        }

        public static string JoinToPath(this string first, string next, params string[] args) =>
            JoinSelectable(false, first, next, args);

        public static string JoinToPathNX(this string first, string next, params string[] args) =>
            JoinSelectable(true, first, next, args);

        public static string JoinPathSelectable(this string first, bool unix, string next, params string[] args) =>
            JoinSelectable(unix, first, next, args);

        public static string Join(string first, string next, params string[] args) =>
            JoinSelectable(false, first, next, args);

        public static string JoinNX(string first, string next, params string[] args) =>
            JoinSelectable(true, first, next, args);

        /// <summary>
        /// Example: JoinSelectable(false, "C:\a\", "\b", "c") first gives "C:\a\b" and then
        /// "C:\a\b\c"; a blank element leaves the result unchanged because JoinElement returns the
        /// other side.
        /// </summary>
        public static string JoinSelectable(bool unix, string first, string next, params string[] args)
        {
            string result = JoinPathElement(unix, first, next);
            foreach (string a in args)
            {
                result = JoinPathElement(unix, result, a);
            }
            return result;
        }

        /// <summary>
        /// Add a strings that represent a directory or path name 'forcing'
        /// being no more that one separator between each element.
        /// </summary>
        /// <param name="unix">Use '/' instead of '\' as the separator.</param>
        /// <param name="first">Current path</param>
        /// <param name="last">Next path element</param>
        /// <returns>A new string with the path elements joined with one separator.</returns>
        private static string JoinPathElement(bool unix, string first, string last)
        {
            // StringTools.JoinElement treats a slash or backslash joint as a path joint, so the
            // other slash style is also stripped at the seam.
            string joint = unix ? "/" : "\\";
            return StringTools.JoinElement(joint, first, last);
        }

        public static string AsQuotedPath(this string path) =>
            QuotedPath(path);

        public static string AsSafeName(this string baseName) =>
            MakeSafeName(baseName);

        public static string AddTrailingSlash(this string path)
        {
            // Only a backslash counts: a path ending in '/' still gets '\' appended, and null or
            // whitespace-only input is returned unchanged.
            if (!string.IsNullOrWhiteSpace(path) && path[path.Length - 1] != '\\')
                path += '\\';
            return path;
        }

        public static string RemoveTrailingSlash(this string path)
        {
            // Removes a single backslash; "a\\" becomes "a\".
            if (!string.IsNullOrWhiteSpace(path) && path[path.Length - 1] == '\\')
                path = path.Remove(path.Length - 1);
            return path;
        }

        public static string AddLeadingSlash(this string path)
        {
            // Same rules as the trailing helpers, applied to the first character.
            if (!string.IsNullOrWhiteSpace(path) && path[0] != '\\')
                path = '\\' + path;
            return path;
        }

        public static string RemoveLeadingSlash(this string path)
        {
            if (!string.IsNullOrWhiteSpace(path) && path[0] == '\\')
                path = path.Remove(0, 1);
            return path;
        }

        public static string AddLeadAndTrailSlash(this string path) =>
            path.AddLeadingSlash().AddTrailingSlash();

        /// <summary>
        /// For "\" alone, removing the leading slash leaves "", which RemoveTrailingSlash returns
        /// unchanged; AddLeadAndTrailSlash keeps "\" as it is, since it both starts and ends with a
        /// backslash.
        /// </summary>
        public static string RemoveLeadAndTrailSlash(this string path) =>
            path.RemoveLeadingSlash().RemoveTrailingSlash();
    }
#pragma warning restore IDE1006, RCS1046
}
