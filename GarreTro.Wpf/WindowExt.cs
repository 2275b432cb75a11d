/*
 * Hides a window's minimize and/or maximize button by clearing those style bits in its Win32
 * GWL_STYLE value through GetWindowLong and SetWindowLong. DoEvents processes pending dispatcher
 * work before it returns.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;

namespace GarreTro;

public static class WindowExt {
    public static void HideMinimizeButton(this Window window) {
        // The handle is zero until the window's Win32 window has been created, for example after
        // SourceInitialized.
        var hWnd = new WindowInteropHelper(window).Handle;
        var value = (uint)Win32.GetWindowLong(hWnd, Win32.GWL_STYLE);
        Win32.SetWindowLong(hWnd, Win32.GWL_STYLE, (int)(value & ~0x00020000L)); //WS_MINIMIZEBOX
    }

    public static void HideMaximizeButton(this Window window) {
        var hWnd = new WindowInteropHelper(window).Handle;
        var value = (uint)Win32.GetWindowLong(hWnd, Win32.GWL_STYLE);
        Win32.SetWindowLong(hWnd, Win32.GWL_STYLE, (int)(value & ~0x00010000L)); //WS_MAXIMIZEBOX
    }

    public static void HideMinimizeAndMaximizeButtons(this Window window) {
        var hWnd = new WindowInteropHelper(window).Handle;
        var value = (uint)Win32.GetWindowLong(hWnd, Win32.GWL_STYLE);
        // Both masks are applied in one read-modify-write, so the other style bits stay as they
        // were.
        Win32.SetWindowLong(hWnd, Win32.GWL_STYLE, (int)(value & ~0x00010000L & ~0x00020000L)); //WS_MAXIMIZEBOX | WS_MINIMIZEBOX
    }

    public static void DoEvents(this Window window) {
        // A nested frame is pushed, and queued work runs until the Background-priority ExitFrame
        // callback sets Continue to false.
        var frame = new DispatcherFrame();
        Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
            new DispatcherOperationCallback(ExitFrame), frame);
        Dispatcher.PushFrame(frame);
    }

    internal static object ExitFrame(object f) {
        ((DispatcherFrame)f).Continue = false;
        return null;
    }
}
