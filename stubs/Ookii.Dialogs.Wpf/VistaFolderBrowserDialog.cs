// Stand-in for the Ookii.Dialogs.Wpf package, which no registry here serves. It holds only the
// members that GarreTro's FolderDialog calls and hands the work on to WPF's own
// Microsoft.Win32.OpenFolderDialog.
namespace Ookii.Dialogs.Wpf;

public class VistaFolderBrowserDialog
{
    /// <summary>
    /// OpenFolderDialog always offers a new-folder button, so this is only kept for callers.
    /// </summary>
    public bool ShowNewFolderButton { get; set; } = true;

    /// <summary>
    /// The folder the dialog starts in, and after a confirmed choice the chosen folder.
    /// </summary>
    public string? SelectedPath { get; set; }

    public bool? ShowDialog()
    {
        var dialog = new Microsoft.Win32.OpenFolderDialog { InitialDirectory = SelectedPath ?? string.Empty };
        var result = dialog.ShowDialog();
        if (result == true)
            SelectedPath = dialog.FolderName;
        return result;
    }
}
