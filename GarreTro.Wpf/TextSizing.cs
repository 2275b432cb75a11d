/*
 * Measures the width and height a string would take in a control's font family, style, weight,
 * stretch and size, using FormattedText. The four extension overloads only pass their control's
 * font settings to one shared helper.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GarreTro;

public static class TextSizing {
    private static Size MeasureStringInternal(FontFamily fontFamily, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch, double fontSize, string candidate) {
        // Uses the current culture, left-to-right flow, a black brush and pixelsPerDip 1. The size
        // therefore comes from the font settings and the string alone, not from the control's
        // padding, wrapping or current text.
        var formattedText = new FormattedText(candidate, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(fontFamily, fontStyle, fontWeight, fontStretch), fontSize, Brushes.Black, new NumberSubstitution(), 1);

        return new Size(formattedText.Width, formattedText.Height);
    }

    public static Size MeasureString(this TextBlock ctrl, string candidate) {
        return MeasureStringInternal(ctrl.FontFamily, ctrl.FontStyle, ctrl.FontWeight, ctrl.FontStretch, ctrl.FontSize, candidate);
    }

    public static Size MeasureString(this TextBox ctrl, string candidate) {
        return MeasureStringInternal(ctrl.FontFamily, ctrl.FontStyle, ctrl.FontWeight, ctrl.FontStretch, ctrl.FontSize, candidate);
    }

    public static Size MeasureString(this Label ctrl, string candidate) {
        return MeasureStringInternal(ctrl.FontFamily, ctrl.FontStyle, ctrl.FontWeight, ctrl.FontStretch, ctrl.FontSize, candidate);
    }

    public static Size MeasureString(this Button ctrl, string candidate) {
        return MeasureStringInternal(ctrl.FontFamily, ctrl.FontStyle, ctrl.FontWeight, ctrl.FontStretch, ctrl.FontSize, candidate);
    }
}
