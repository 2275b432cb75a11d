using System.Windows;

namespace ProductIfaceDlg
{
    /// <summary>
    /// Interaction logic for CheckoutConfirmationWindow.xaml
    /// </summary>
    public partial class CheckoutConfirmationWindow : Window
    {
        /// <summary>
        /// Asks before a floating seat is checked out; true only when the user confirms with OK.
        /// Every product gets the same question.
        /// </summary>
        public static bool ShowDlg(PELRAVELProdId productId)
        {
            var dlg = new CheckoutConfirmationWindow();
            return dlg.ShowDialog() == true;
        }

        public CheckoutConfirmationWindow()
        {
            InitializeComponent();
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
