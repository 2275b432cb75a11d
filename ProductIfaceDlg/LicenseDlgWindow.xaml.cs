using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;

namespace ProductIfaceDlg
{
    /// <summary>
    /// Interaction logic for LicenseDlgWindow.xaml
    /// </summary>
    public partial class LicenseDlgWindow : Window
    {
        /// <summary>
        /// The host's entry: shows the licence dialog over the host's window and returns the choice.
        /// The selection, servers and CLM host go back to the host in dlgData.
        /// </summary>
        public static LicExitCode ShowDlg(ref LicenseDlgData dlgData)
        {
            App.HasProductLevels = dlgData.hasProductLevels;
            App.UiDispatcher = Dispatcher.CurrentDispatcher;
            try
            {
                if (!string.IsNullOrWhiteSpace(dlgData.languageCode))
                    Properties.Resources.Culture = CultureInfo.GetCultureInfo(dlgData.languageCode);
            }
            catch (CultureNotFoundException)
            {
                // A code that names no culture keeps the default texts.
            }

            // ThreadTools' static form posts to the Application's dispatcher, which a native host
            // does not create.
            if (Application.Current == null)
                new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };

            var licData = new LicenseData(dlgData);
            var dlg = new LicenseDlgWindow(licData);
            SkinResourceDictionary.InternalResources = dlg.Resources;
            SkinResourceDictionary.UpdateSkin((Skin)dlgData.productId);
            new WindowInteropHelper(dlg).Owner = dlgData.parentWnd;

            // With skipDlg the current selection is taken as if the user had run it.
            LicExitCode result;
            if (dlgData.skipDlg || (dlg.ShowDialog() == true))
            {
                dlg.m_viewModel.ValidateSelectedLicense();
                result = dlg.m_viewModel.InternalValidateResults();
            }
            else
            {
                // Cancelled while the software is already running keeps it running; cancelled at
                // start means it exits.
                result = dlgData.isChangeLicense ? LicExitCode.eLOR_CANCEL : LicExitCode.eLOR_EXIT;
            }

            dlgData = licData.Data;
            return result;
        }

        private readonly LicenseDlgViewModel m_viewModel = new LicenseDlgViewModel();

        public LicenseDlgWindow(LicenseData data)
        {
            InitializeComponent();
            m_viewModel.InitLicenseDlgVM(data, SOLOPassword);
            m_viewModel.OnTerminateDialog += Close;
            DataContext = m_viewModel;
        }

        private void PageTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((e.Source == PageTabs) && (PageTabs.SelectedItem is TabItem { Tag: LicenseDlgViewModel.ActivePage page }))
                m_viewModel.CurrentPage = page;
        }

        private void LicenseRow_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as FrameworkElement)?.DataContext is LicenseInfo li)
                m_viewModel.SelectLicense(li);
        }

        private void ScanBtn_Click(object sender, RoutedEventArgs e)
        {
            m_viewModel.ScanAndRefreshLicenses();
        }

        private void SOLOPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            m_viewModel.HasSOLOPassword = SOLOPassword.Password.Length > 0;
        }

        private void RunBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
