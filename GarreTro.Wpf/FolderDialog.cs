/*
 * Lets the user pick a folder with the Ookii Vista-style folder browser, starting at the given
 * path and allowing new folders to be created. The string overload overwrites its ref argument and
 * returns true only for a confirmed, non-blank selection. The control overloads pass their Text
 * through it, write the result back and can push it to the Text binding source.
 */
using System.Windows.Controls;
using Ookii.Dialogs.Wpf;

namespace GarreTro;

public static class FolderDialog {
    public static bool SelectPath(ref string folder) {
        var folderDialog = new VistaFolderBrowserDialog();
        folderDialog.ShowNewFolderButton = true;

        folderDialog.SelectedPath = folder;

        // A null or false dialog result, or a blank path, leaves the caller's folder unchanged.
        if (!folderDialog.ShowDialog().GetValueOrDefault() || string.IsNullOrWhiteSpace(folderDialog.SelectedPath)) return false;

        folder = folderDialog.SelectedPath;
        return true;
    }

    public static bool SelectPath(ref ComboBox cbxFolder, bool updateSource) {
        var folder = cbxFolder.Text;
        if (!SelectPath(ref folder)) return false;

        cbxFolder.Text = folder;
        if (updateSource)
            cbxFolder.GetBindingExpression(ComboBox.TextProperty)?.UpdateSource();
        return true;
    }

    public static bool SelectPath(ref TextBox edtFolder, bool updateSource) {
        var folder = edtFolder.Text;
        if (!SelectPath(ref folder)) return false;

        edtFolder.Text = folder;
        if (updateSource)
            edtFolder.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
        return true;
    }

    public static bool SelectPath(ref TextBlock lblFolder, bool updateSource) {
        var folder = lblFolder.Text;
        if (!SelectPath(ref folder)) return false;

        lblFolder.Text = folder;
        if (updateSource)
            lblFolder.GetBindingExpression(TextBlock.TextProperty)?.UpdateSource();
        return true;
    }
}
