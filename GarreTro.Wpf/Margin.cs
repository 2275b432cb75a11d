/*
 * Defines Left, Top, Right and Bottom attached properties, each editing one side of a
 * FrameworkElement's Margin so that XAML can set a single side without restating the other three.
 * Setting a side, from code or from XAML, runs its change callback. The callback converts the new
 * value, copies the Margin, replaces that side and assigns the copy back. For framework elements
 * the getters read the live Margin rather than the stored attached value. For other objects the
 * value is only stored.
 */
using System.Windows;

namespace GarreTro;

public static class Margin {
    /// <summary>
    /// The default is 0.0, and each change callback fires only when the stored value actually
    /// changes.
    /// </summary>
    public static readonly DependencyProperty LeftProperty =
        DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Margin), new PropertyMetadata(0.0, OnLeftChanged));
    public static readonly DependencyProperty TopProperty =
        DependencyProperty.RegisterAttached("Top", typeof(double), typeof(Margin), new PropertyMetadata(0.0, OnTopChanged));
    public static readonly DependencyProperty RightProperty =
        DependencyProperty.RegisterAttached("Right", typeof(double), typeof(Margin), new PropertyMetadata(0.0, OnRightChanged));
    public static readonly DependencyProperty BottomProperty =
        DependencyProperty.RegisterAttached("Bottom", typeof(double), typeof(Margin), new PropertyMetadata(0.0, OnBottomChanged));

    public static double GetLeft(DependencyObject obj) {
        if (obj is FrameworkElement elem)
            return elem.Margin.Left;

        return (double)obj.GetValue(LeftProperty);
    }

    public static void SetLeft(DependencyObject obj, double value) {
        obj.SetValue(LeftProperty, value);

        // The margin is also written here because SetValue raises no callback when the value is
        // unchanged: if Left holds 5 but Margin.Left was later set to 10, SetLeft(5) still
        // restores 5.
        if (obj is FrameworkElement elem) {
            var margin = elem.Margin;
            elem.Margin = new Thickness(value, margin.Top, margin.Right, margin.Bottom);
        }
    }

    private static void OnLeftChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {

        if (obj is FrameworkElement elem)
            if (GetNewValue(obj, args, out var newValue)) {
                // Thickness is a struct, so the copy is edited and assigned back; assigning to
                // elem.Margin.Left directly would not compile.
                var margin = elem.Margin;
                margin.Left = newValue;
                elem.Margin = margin;
            }
    }

    public static double GetTop(DependencyObject obj) {
        if (obj is FrameworkElement elem)
            return elem.Margin.Top;

        return (double)obj.GetValue(TopProperty);
    }

    public static void SetTop(DependencyObject obj, double value) {
        obj.SetValue(TopProperty, value);

        if (obj is FrameworkElement elem) {
            var margin = elem.Margin;
            elem.Margin = new Thickness(margin.Left, value, margin.Right, margin.Bottom);
        }
    }

    private static void OnTopChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {

        if (obj is not FrameworkElement elem)
            return;

        if (GetNewValue(obj, args, out var newValue)) {
            var margin = elem.Margin;
            margin.Top = newValue;
            elem.Margin = margin;
        }
    }

    public static double GetRight(DependencyObject obj) {
        if (obj is FrameworkElement elem)
            return elem.Margin.Right;

        return (double)obj.GetValue(RightProperty);
    }

    public static void SetRight(DependencyObject obj, double value) {
        obj.SetValue(RightProperty, value);

        // The early return has the same effect as the if-block in SetLeft and SetTop: objects that
        // are not framework elements only keep the stored value.
        if (obj is not FrameworkElement elem)
            return;

        var margin = elem.Margin;
        elem.Margin = new Thickness(margin.Left, margin.Top, value, margin.Bottom);
    }

    private static void OnRightChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {

        if (obj is not FrameworkElement elem)
            return;

        if (!GetNewValue(obj, args, out var newValue))
            return;

        var margin = elem.Margin;
        margin.Right = newValue;
        elem.Margin = margin;
    }

    public static double GetBottom(DependencyObject obj) {

        if (obj is FrameworkElement elem)
            return elem.Margin.Bottom;

        return (double)obj.GetValue(BottomProperty);
    }

    public static void SetBottom(DependencyObject obj, double value) {
        obj.SetValue(BottomProperty, value);

        if (obj is not FrameworkElement elem)
            return;

        var margin = elem.Margin;
        elem.Margin = new Thickness(margin.Left, margin.Top, margin.Right, value);
    }

    private static void OnBottomChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {

        if (obj is not FrameworkElement elem)
            return;

        if (!GetNewValue(obj, args, out var newValue))
            return;

        var margin = elem.Margin;
        margin.Bottom = newValue;
        elem.Margin = margin;
    }

    //=============================================================

    private static bool GetNewValue(DependencyObject obj, DependencyPropertyChangedEventArgs args, out double value) {
        // Accepts a double, an int, or a string parsed with double.TryParse using the current
        // culture; "12" gives 12 and "abc" gives false. Any other type also returns false, and the
        // callers then leave the margin unchanged.
        var newValue = args.NewValue;
        if (newValue is double doubleNewValue) {
            value = doubleNewValue;
            return true;
        }

        if (newValue is int intNewValue) {
            value = intNewValue;
            return true;
        }

        if (newValue is string strNewValue)
            return double.TryParse(strNewValue, out value);

        // The zero is only there to assign the out parameter; callers ignore it when false is
        // returned.
        value = 0;
        return false;
    }
}
