/*
 * Nudges a window or framework element into new layout by widening it by one unit, updating layout
 * and restoring the old width, optionally also for its visual children. A refresh runs at once
 * when the delay is zero or immediateRefresh is set. After a nonzero delay it runs again through
 * Task.Delay and ThreadTools.ExecuteOnUIThread at Normal priority. Elements 1 unit wide or
 * narrower are not resized, and other element types are ignored.
 */
using System.Windows;

namespace GarreTro;

public static class RemoteScreenTools {
    public static void RemoteScreenRefresh(this UIElement elem, double delay = 0, bool includeChildren = false, bool immediateRefresh = false) {
        // Millisecond overload: 250 becomes a 250 ms TimeSpan.
        RemoteScreenRefresh(elem, TimeSpan.FromMilliseconds(delay), includeChildren, immediateRefresh);
    }

    public static void RemoteScreenRefresh(this UIElement elem, TimeSpan delay = new TimeSpan(), bool includeChildren = false, bool immediateRefresh = false) {
        if (elem is Window window) {
            if (immediateRefresh || delay == new TimeSpan())
                RefreshWindow(window, includeChildren);

            // With immediateRefresh set and a nonzero delay, the refresh runs twice, once now and
            // once after the delay.
            if (delay != new TimeSpan())
                Task.Delay(delay).ContinueWith(t => {
                    return ThreadTools.ExecuteOnUIThread(() => { RefreshWindow(window, includeChildren); },
                        System.Windows.Threading.DispatcherPriority.Normal);
                });
        } else {
            if (elem is FrameworkElement ctrl) {
                if (immediateRefresh || delay == new TimeSpan())
                    RefreshControl(ctrl, includeChildren);

                if (delay != new TimeSpan())
                    Task.Delay(delay).ContinueWith(t => {
                        return ThreadTools.ExecuteOnUIThread(() => { RefreshControl(ctrl, includeChildren); },
                            System.Windows.Threading.DispatcherPriority.Normal);
                    });
            }
        }
    }

    private static void RefreshWindow(Window window, bool includeChildren) {
        var width = window.ActualWidth;

        if (width > 1) {
            var sizeToContent = window.SizeToContent;
            // SizeToContent is switched to Manual so that content sizing does not override the
            // width change, and it is restored afterwards.
            window.SizeToContent = SizeToContent.Manual;

            window.Width = width + 1;
            window.UpdateLayout();

            window.Width = width;
            window.UpdateLayout();
            window.SizeToContent = sizeToContent;
        }

        if (includeChildren) RefreshChildren(window);
    }

    private static void RefreshControl(FrameworkElement obj, bool includeChildren) {
        RefreshChild(obj);

        if (includeChildren) RefreshChildren(obj);
    }

    private static void RefreshChild(FrameworkElement child) {
        var width = child.ActualWidth;

        if (width > 1) {
            // The old Width is put back, NaN for Auto, so the element keeps tracking its content
            // or container.
            var oldWidth = child.Width;
            child.Width = width + 1;
            child.UpdateLayout();

            child.Width = oldWidth;
            child.UpdateLayout();
        }
    }

    private static void RefreshChildren(FrameworkElement obj) {
        // Each framework element among the visual children gets the same one-unit resize; other
        // visuals are skipped.
        foreach (var child in obj.GetAllVisualChildren())
            if (child is FrameworkElement childObj)
                RefreshChild(childObj);
    }
}
