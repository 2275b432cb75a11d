/*
 * Holds the text for the USB deprecation dialog, computing the message from the product id each
 * time that id is assigned and notifying bindings of the new Message.
 */
using GarreTro;
using ProductIfaceDlg.Properties;

namespace ProductIfaceDlg
{
    public class USBDeprecatedViewModel: ObservableObject
    {
        private PELRAVELProdId? _productId;
        public PELRAVELProdId? ProductId
        {
            get => _productId;
            set
            {
                _productId = value;
                // Only Map360 has a message; any other id, or null, gives a null Message.
                Message = GetUSBNotificationMessage();
                UpdateLicenseFields();
            }
        }

        public string Message { get; set; } 
        public string Link { get; set; } 


        public delegate void TerminateDialog();
        public event TerminateDialog OnTerminateDialog = () => { };

        public USBDeprecatedViewModel()
        {
        }


        private void UpdateLicenseFields()
        {
            // Message has a plain auto-property, so this explicit notification is what makes bound
            // views pick up the new text.
            RaisePropertyChangedEvent(nameof(Message));
        }

        private string GetUSBNotificationMessage()
        {
            switch (ProductId)
            {
                case PELRAVELProdId.Map360:
                    return Resources.USB_Deprecated_Msg1;
                default:
                    return null;
            }
        }


    }
}
