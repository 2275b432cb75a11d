using System;
using System.Runtime.InteropServices;

namespace GarreTro {
    /// <summary>
    /// Windows API calls used by the console, path and window helpers.
    /// </summary>
    public static class Win32 {
        public const int GWL_STYLE = -16;

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool AllocConsole();

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode, EntryPoint = "PathIsNetworkPathW")]
        private static extern bool NativePathIsNetworkPath(string path);

        /// <summary>
        /// Windows also knows mapped network drives; elsewhere only a UNC-style "//server" or
        /// "\\server" path counts.
        /// </summary>
        public static bool PathIsNetworkPath(string path) =>
            OperatingSystem.IsWindows() ? NativePathIsNetworkPath(path) : path.StartsWith("//") || path.StartsWith(@"\\");
    }
}
