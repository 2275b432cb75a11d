using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GarreTro;

/// <summary>
/// Base of the view models: raises PropertyChanged for the bindings.
/// </summary>
public class ObservableObject : INotifyPropertyChanged {
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Stores the value and raises the change only when it differs; returns whether it changed.
    /// </summary>
    protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string? name = null) {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;

        field = value;
        RaisePropertyChangedEvent(name ?? string.Empty);
        return true;
    }

    protected void RaisePropertyChangedEvent(string propertyName) {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
