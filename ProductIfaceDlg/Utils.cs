/*
 * Shows localized warning and error message boxes.
 */
using System.Windows;
using ProductIfaceDlg.Properties;

namespace ProductIfaceDlg
{
    public static class Utils
    {
        public static MessageBoxResult ShowWarningMsg(string msg)
        {
            // Offers Yes and No, so callers must check for MessageBoxResult.Yes.
            return MessageBox.Show(msg, Resources.Warning_Title, MessageBoxButton.YesNo, MessageBoxImage.Warning);
        }

        public static MessageBoxResult ShowErrorMsg(string msg)
        {
            // Offers only OK.
            return MessageBox.Show(msg, Resources.Error_Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
