/*
 * Opens the open-file dialog and returns true only when the user confirms a non-blank choice. The
 * string overload starts the dialog in the folder of the given path when that folder exists and
 * prefills the file name, then writes the chosen path back through the ref argument. The list
 * overload works the same way but allows multiple selection and appends every chosen name. The
 * ComboBox, TextBox and TextBlock overloads read the control's Text, pass it to the string
 * overload, write the result back and can push it to the Text binding.
 */
using System.IO;
using System.Windows.Controls;

namespace GarreTro;

public static class FileDialog {
    public static bool SelectPath(ref string file, string filter = null, bool mustExist = true) {
        var fileDialog = new Microsoft.Win32.OpenFileDialog();
        var targetFile = file;
        // The fallback C:\ is a root, so GetDirectoryName returns null, no initial directory is
        // set and C:\ itself becomes the prefilled name.
        if (string.IsNullOrWhiteSpace(targetFile)) targetFile = "C:\\";

        var targetDir = Path.GetDirectoryName(targetFile);
        if (!string.IsNullOrWhiteSpace(targetDir) && Directory.Exists(targetDir)) {
            fileDialog.InitialDirectory = targetDir;
            // Example: C:\Data\a.txt with C:\Data present gives InitialDirectory C:\Data and
            // FileName a.txt; if the folder is missing, the full path stays as FileName.
            targetFile = Path.GetFileName(targetFile);
        }

        //Filter "Files (*.jpg, *.png)|*.jpg;*.png"
        if (!string.IsNullOrWhiteSpace(filter)) fileDialog.Filter = filter;

        fileDialog.FileName = targetFile;
        // RestoreDirectory puts the process's current directory back after the dialog closes.
        fileDialog.RestoreDirectory = true;

        fileDialog.CheckFileExists = mustExist;
        fileDialog.CheckPathExists = true;

        // ShowDialog returns a nullable bool, so null counts as a cancel, just like false; the ref
        // argument then keeps its old value.
        if (!fileDialog.ShowDialog().GetValueOrDefault() || string.IsNullOrWhiteSpace(fileDialog.FileName))
            return false;

        file = fileDialog.FileName;
        return true;
    }

    public static bool SelectPath(List<string> files, string startFile, string filter = null, bool mustExist = true, bool replace = false) {
        var fileDialog = new Microsoft.Win32.OpenFileDialog();
        var targetFile = startFile;
        if (string.IsNullOrWhiteSpace(targetFile)) targetFile = "C:\\";

        var targetDir = Path.GetDirectoryName(targetFile);
        if (!string.IsNullOrWhiteSpace(targetDir) && Directory.Exists(targetDir)) {
            fileDialog.InitialDirectory = targetDir;
            targetFile = Path.GetFileName(targetFile);
        }

        //Filter "Files (*.jpg, *.png)|*.jpg;*.png"
        if (!string.IsNullOrWhiteSpace(filter)) fileDialog.Filter = filter;

        fileDialog.Multiselect = true;
        fileDialog.FileName = targetFile;
        fileDialog.RestoreDirectory = true;

        fileDialog.CheckFileExists = mustExist;
        fileDialog.CheckPathExists = true;

        if (!fileDialog.ShowDialog().GetValueOrDefault() || string.IsNullOrWhiteSpace(fileDialog.FileName))
            return false;

        // The list is cleared only after a confirmed selection, so cancelling with replace set
        // keeps the existing entries.
        if (replace) files.Clear();
        files.AddRange(fileDialog.FileNames);

        return true;
    }

    public static bool SelectPath(ref ComboBox cbxFile, bool updateSource, string filter = null, bool fileMustExist = true) {
        var file = cbxFile.Text;
        if (!SelectPath(ref file, filter, fileMustExist)) return false;

        cbxFile.Text = file;
        if (updateSource)
            cbxFile.GetBindingExpression(ComboBox.TextProperty)?.UpdateSource();
        return true;
    }

    public static bool SelectPath(ref TextBox edtFile, bool updateSource, string filter = null, bool fileMustExist = true) {
        var file = edtFile.Text;
        if (!SelectPath(ref file, filter, fileMustExist)) return false;

        edtFile.Text = file;
        if (updateSource)
            edtFile.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
        return true;
    }

    public static bool SelectPath(ref TextBlock lblFile, bool updateSource, string filter = null, bool fileMustExist = true) {
        var file = lblFile.Text;
        if (!SelectPath(ref file, filter, fileMustExist)) return false;

        lblFile.Text = file;
        if (updateSource)
            lblFile.GetBindingExpression(TextBlock.TextProperty)?.UpdateSource();
        return true;
    }
}
