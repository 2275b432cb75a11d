using System;
using System.IO;

namespace GarreTro {
    public static partial class ConsoleTools {
        /// <summary>
        /// True when the process has a console window, such as a console app run from a terminal or
        /// a WPF app after CreateConsole; false when output goes to a pipe or nowhere.
        /// </summary>
        public static bool IsConsolePresent {
            get {
                try {
                    return Console.WindowHeight > 0;
                }
                catch (IOException) {
                    return false;
                }
            }
        }
    }
}
