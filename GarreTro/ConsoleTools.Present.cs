using System;
using System.Runtime.InteropServices;

namespace GarreTro {
    public static partial class ConsoleTools {
        /// <summary>
        /// True when the process has a console window, such as a console app run from a prompt or a
        /// WPF app after CreateConsole. Only Windows has a console window whose sizes can be set.
        /// </summary>
        public static bool IsConsolePresent => OperatingSystem.IsWindows() && GetConsoleWindow() != IntPtr.Zero;

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetConsoleWindow();
    }
}
