using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;

namespace GarreTro;

public class ValueExt : MarkupExtension {
    public object DesignValue { get; set; } = DependencyProperty.UnsetValue;

    [ConstructorArgument("value")] public object Value { get; set; } = DependencyProperty.UnsetValue;

    public ValueExt() { }

    public ValueExt(object value) { Value = value; }

    public override object ProvideValue(IServiceProvider serviceProvider) {
        // setup the context for notifications
        var provideValueTarget = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
        var targetProperty = provideValueTarget.TargetProperty as DependencyProperty;
        // Returning this defers evaluation when the target is a template or style setter rather
        // than a live property.
        if (!(provideValueTarget.TargetObject is DependencyObject targetObject) || targetProperty == null) return this;

        // check both value and design value setup, and select design value if is in design mode

        //Set the Intial Value
        var currentValue = Value;

        //Check for design Mode
        if (DesignerProperties.GetIsInDesignMode(targetObject))
            //Check the the desgin value is Set
            if (DesignValue != DependencyProperty.UnsetValue)
                currentValue = DesignValue; //Set DesignValue if in DesignMode and DesignValue is set

        // check if the value object is to be overriden
        if (currentValue == DependencyProperty.UnsetValue || currentValue == null) return currentValue;

        // another markup extension with less priority, resolve this markup extension first (eg. AutoProxy) 
        if (currentValue is MarkupExtension markupExtension)
            return markupExtension.ProvideValue(serviceProvider);

        // attempt to convert the value to the target type
        if (targetProperty.PropertyType.IsInstanceOfType(currentValue))
            return currentValue;
        // nonMarkExt contains the actual value, but may be of different type - needs conversion
        var converter = TypeDescriptor.GetConverter(targetProperty.PropertyType);
        // Strings like "Red" or "10" are converted by the target type's converter; a type with no
        // matching conversion throws.
        return converter.ConvertFrom(currentValue);
    }
}
