using System.Windows;
using System.Windows.Controls;

namespace GarreTro;

/// <summary>
///     this class allows the template of ComboBoxItems to be differentiated between the selected item
///     and drop-down list items.
/// </summary>
public class ComboBoxItemTemplateSelector : DataTemplateSelector {
    public DataTemplate SelectedTemplate { get; set; }
    public DataTemplate DropDownTemplate { get; set; }

    public override DataTemplate SelectTemplate(object item, DependencyObject container) {
        // A container with a ComboBoxItem ancestor is a drop-down entry; the selection box has
        // none, so it gets SelectedTemplate.
        var casted = container.GetVisualParent<ComboBoxItem>();
        return casted == null ? SelectedTemplate : DropDownTemplate;
    }
}
