using System.Windows.Input;

namespace GarreTro;

/// <summary>
/// A command that runs the given action; it can always execute.
/// </summary>
public class RelayCommand : ICommand {
    private readonly Action m_execute;

    public RelayCommand(Action execute) {
        m_execute = execute;
    }

    /// <summary>
    /// Never raised, since the command can always execute.
    /// </summary>
    public event EventHandler? CanExecuteChanged { add { } remove { } }

    public bool CanExecute(object? parameter) => true;

    public void Execute(object? parameter) => m_execute();
}
