using System.Windows;
using System.Windows.Threading;

namespace GarreTro;

public static class ThreadTools {
    /// <summary>
    /// Queues the action on the application's UI thread and returns at once; the returned
    /// operation tells when it has run.
    /// </summary>
    public static DispatcherOperation ExecuteOnUIThread(Action action, DispatcherPriority priority) =>
        Application.Current.Dispatcher.ExecuteOnUIThread(action, priority);

    /// <summary>
    /// Queues the action on the given dispatcher's thread, for code that is not inside a WPF
    /// Application of its own.
    /// </summary>
    public static DispatcherOperation ExecuteOnUIThread(this Dispatcher dispatcher, Action action, DispatcherPriority priority) =>
        dispatcher.BeginInvoke(action, priority);
}
