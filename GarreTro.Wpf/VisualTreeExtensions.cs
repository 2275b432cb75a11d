using System.Windows;
using System.Windows.Media;

namespace GarreTro;

public static class VisualTreeExtensions {
    /// <summary>
    /// Every visual descendant, depth first: each child comes before its own children.
    /// </summary>
    public static IEnumerable<DependencyObject> GetAllVisualChildren(this DependencyObject element) {
        for (var idx = 0; idx < VisualTreeHelper.GetChildrenCount(element); idx++) {
            var child = VisualTreeHelper.GetChild(element, idx);
            yield return child;
            foreach (var descendant in child.GetAllVisualChildren()) yield return descendant;
        }
    }
}
