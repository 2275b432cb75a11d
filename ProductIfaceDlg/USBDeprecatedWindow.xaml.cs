/*
 * Modal dialog that tells the user about USB deprecation for a product, keeping its state in a
 * USBDeprecatedViewModel set as DataContext. The product id set on the window is forwarded to the
 * view model, and the help button opens a product-specific page in the default browser.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace ProductIfaceDlg
{
    /// <summary>
    /// Interaction logic for USBDeprecatedWindow.xaml
    /// </summary>
    public partial class USBDeprecatedWindow : Window
    {
        public static void ShowDlg(PELRAVELProdId? productId)
        {
            var dlg = new USBDeprecatedWindow { ProductId = productId };
            // Blocks until the window closes.
            dlg.ShowDialog();
        }


        public USBDeprecatedWindow()
        {
            InitializeComponent();
            // Set after InitializeComponent, so the ProductId property only takes effect on
            // windows built by this constructor.
            DataContext = new USBDeprecatedViewModel();
        }

        public PELRAVELProdId? ProductId
        {
            get => (DataContext as USBDeprecatedViewModel)?.ProductId;
            set
            {
                // If DataContext has been replaced by another type, the assigned id is silently
                // dropped and the getter returns null.
                if (DataContext is USBDeprecatedViewModel dataContext)
                {
                    dataContext.ProductId = value;
                }
            }
        }

        private string GetDeprecationLink()
        {
            switch (ProductId)
            {
                case PELRAVELProdId.Map360:
                    return "http://help.vendor.example/index.php?/Knowledgebase/Article/View/127/3/map360-2021-migration-from-usb-dongles-to-clm-eids";
                default: 
                    return null;
            }

        }

        private void ShowDeprecationHelp_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            var url = GetDeprecationLink();
            // Products without a help page get null, so the click does nothing.
            if (url != null)
            {
                // UseShellExecute hands the URL to the shell so it opens in the default browser
                // rather than being run as an executable.
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CaptionBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is pressed, which this MouseLeftButtonDown
            // handler guarantees.
            DragMove();
        }
    }
}
