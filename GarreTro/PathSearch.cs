/*
 * Locates directories and files on local disks. AddSDKPaths walks folders down to a depth limit
 * and collects those accepted by a name filter and a validation callback. FindSDKPaths repeats
 * that walk under one relative path on each drive letter C through Z. FindFullPath resolves a file
 * name directly or through the PATH variable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GarreTro {
    public static class PathSearch {
        public static void AddSDKPaths(string basePath, string? filter, Func<string, bool>? validate, List<string> sdkPaths, int maxDepth = 1) {
            // Each recursion lowers maxDepth. With 2, children of basePath are checked, and so are
            // the grandchildren under children that fail validation.
            if (maxDepth < 1 || !Directory.Exists(basePath)) return;

            string[] directories = Directory.GetDirectories(basePath, filter ?? "*", SearchOption.TopDirectoryOnly);

            foreach (string directory in directories) {
                if (string.IsNullOrWhiteSpace(directory)) continue;
                // Network paths are skipped and never descended.
                if (Win32.PathIsNetworkPath(directory)) continue;

                // An accepted folder is added and not searched further. With no validate callback,
                // every top-level match is added.
                if (validate == null || validate(directory)) {
                    sdkPaths.Add(directory);
                    continue;
                }

                AddSDKPaths(directory, filter, validate, sdkPaths, maxDepth - 1);
            }
        }
        public static void FindSDKPaths(string basePathNodes, string? filter, Func<string, bool>? validate, List<string> sdkPaths, int maxDepth = 1) {
            // For example, "Program Files" is tried as C:\Program Files, D:\Program Files and so
            // on; AddSDKPaths returns early for drives without that folder.
            for (char ch = 'C'; ch <= 'Z'; ch++) AddSDKPaths($@"{ch}:\{basePathNodes}", filter, validate, sdkPaths, maxDepth);
        }

        public static string? FindFullPath(string fileName) {
            fileName = Environment.ExpandEnvironmentVariables(fileName);

            if (!File.Exists(fileName)) {
                // Only a bare name with no directory part is searched in PATH; any other missing
                // path returns null.
                if (string.IsNullOrWhiteSpace(Path.GetDirectoryName(fileName))) {
                    string[] fileEntriesArray = (Environment.GetEnvironmentVariable("PATH") ?? "").Split(';');

                    foreach (string anEntry in fileEntriesArray) {
                        // The PATH entries are tried in order, and the first existing file wins.
                        string testPath = PathTools.Join(anEntry.Trim(), fileName);
                        if (!string.IsNullOrEmpty(testPath) && File.Exists(testPath)) return Path.GetFullPath(testPath);
                    }
                }

                return null;
            }

            return Path.GetFullPath(fileName);
        }
    }
}
