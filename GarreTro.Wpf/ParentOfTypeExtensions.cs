using System.Windows;
using System.Windows.Media;

namespace GarreTro;

public static class ParentOfTypeExtensions {
    /// <summary>
    ///     element parent retrieval -- includes logical tree
    /// </summary>
    /// <typeparam name="T">The type.</typeparam>
    /// <param name="element">The element.</param>
    public static T ParentOfType<T>(this DependencyObject element) where T : DependencyObject {
        // A null element yields null instead of the throw GetParents would raise.
        return element == null ? null : element.GetParents().OfType<T>().FirstOrDefault();
    }

    /// <summary>
    ///     element parent retrieval of a given type
    /// </summary>
    /// <typeparam name="T">The type.</typeparam>
    /// <param name="element">The element.</param>
    public static T GetVisualParent<T>(this DependencyObject element) where T : DependencyObject {
        // Walks visual parents first and falls back to logical parents, so it is not purely visual
        // despite the name.
        return element.ParentOfType<T>();
    }

    /// <summary>
    ///     element parent retrieval of a given type
    /// </summary>
    public static T GetParent<T>(this DependencyObject element) where T : FrameworkElement {
        // Same search as GetVisualParent, but T is limited to FrameworkElement.
        return element.ParentOfType<T>();
    }

    /// <summary>
    ///     retrieve an enumeration of a visual element's parent hierarchy.
    /// </summary>
    /// <param name="element">parent element.</param>
    public static IEnumerable<DependencyObject> GetParents(this DependencyObject element) {
        // Checked eagerly only when enumeration starts, since this is an iterator.
        if (element == null) throw new ArgumentNullException(nameof(element));

        while ((element = element.GetParent()) != null) yield return element;
    }

    /// <summary>
    ///     element parent retrieval -- if Visual parent was not found, try Logical parent if element is a FrameWorkElement
    /// </summary>
    /// <param name="element">The element.</param>
    public static DependencyObject GetParent(this DependencyObject element) {
        DependencyObject dependencyObject = null;
        try {
            // GetParent throws for non-visual objects such as content elements; that case falls
            // through to the logical parent.
            dependencyObject = VisualTreeHelper.GetParent(element);
        }
        catch (InvalidOperationException) {
            dependencyObject = null;
        }

        // Logical parent is used only when no visual parent exists, e.g. items inside a popup or a
        // FlowDocument.
        if (dependencyObject == null) {
            var frameworkElement = element as FrameworkElement;
            if (frameworkElement != null)
                dependencyObject = frameworkElement.Parent;

            var frameworkContentElement = element as FrameworkContentElement;
            if (frameworkContentElement != null)
                dependencyObject = frameworkContentElement.Parent;
        }

        return dependencyObject;
    }
}
