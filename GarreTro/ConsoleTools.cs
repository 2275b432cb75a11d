/*
 * Creates a console and sizes it. SetupConsole caps the requested window size at the largest the
 * display allows, then only ever enlarges the buffer and window dimensions, never shrinking them.
 */
using System;

namespace GarreTro {
    public static partial class ConsoleTools {
        public static bool CreateConsole() => Win32.AllocConsole();

        public static void SetupConsole(int bufferWidth, int bufferHeight, int windowWidth, int windowHeight) {
            // Returns without changes unless IsConsolePresent holds.
            if (!IsConsolePresent) return;

            ClipSize(ref windowWidth, Console.LargestWindowWidth);
            ClipSize(ref windowHeight, Console.LargestWindowHeight);

            // The buffer is set before the window because a console window cannot be larger than
            // its buffer. For example, a current width of 80 with 120 requested becomes 120, while
            // 60 requested leaves it at 80.
            Console.BufferWidth = AtLeastMinSize(Console.BufferWidth, bufferWidth);
            Console.BufferHeight = AtLeastMinSize(Console.BufferHeight, bufferHeight);
            Console.WindowWidth = AtLeastMinSize(Console.WindowWidth, windowWidth);
            Console.WindowHeight = AtLeastMinSize(Console.WindowHeight, windowHeight);
        }
        private static void ClipSize(ref int sizeToAdjust, int clipLimit) {
            if (sizeToAdjust > clipLimit) sizeToAdjust = clipLimit;
        }
        private static int AtLeastMinSize(int sizeToAdjust, int minLimit) {
            if (sizeToAdjust < minLimit) sizeToAdjust = minLimit;
            return sizeToAdjust;
        }
    }
}
