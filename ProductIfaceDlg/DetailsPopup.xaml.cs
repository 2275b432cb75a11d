using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ProductIfaceDlg
{
    /// <summary>
    /// Interaction logic for DetailsPopup.xaml
    /// </summary>
    public partial class DetailsPopup : UserControl
    {
        # region Popup info dependency properties

        public static readonly DependencyProperty DetailsTextProperty =
            DependencyProperty.Register("DetailsText", typeof(string), typeof(DetailsPopup),
                new PropertyMetadata()
                {
                    DefaultValue = "",
                    PropertyChangedCallback = (d, e) => {
                        if (d is DetailsPopup instance) {
                            // Only string values are copied, so a null value leaves the text box
                            // unchanged.
                            if (e.NewValue is string text)
                                instance.DetailsTextBlock.Text = text;
                        }
                    }  // PropertyChangedCallback
                });  // DependencyProperty.Register(details popup info text)

        public string DetailsText { get => (string)GetValue(DetailsTextProperty); set => SetValue(DetailsTextProperty, value); }

        #endregion



        #region Fields

        /// <summary>
        /// Static, so every DetailsPopup instance shares one tracked open popup and one changing
        /// flag.
        /// </summary>
        static Popup m_currentPopup = null;
        static bool m_popupChanging = false;

        #endregion



        #region Constructors

        public DetailsPopup()
        {
            InitializeComponent();
        }

        #endregion



        #region Event handlers

        private void InfoPopup_Opened(object sender, EventArgs e)
        {
            if (m_popupChanging) {
                return;
            }

            // A different tracked popup that is still open is closed first, so this one becomes
            // the tracked one and each close button closes its own popup.
            if (m_currentPopup != InfoPopup && m_currentPopup != null && m_currentPopup.IsOpen == true) {
                m_currentPopup.IsOpen = false;
            }

            // The flag makes the Opened event raised by setting IsOpen below return at once
            // instead of running this logic again.
            m_popupChanging = true;
            m_currentPopup = InfoPopup;
            InfoPopup.IsOpen = true;
            m_popupChanging = false;
        }

        private void InfoBrdrClose_Click(object sender, RoutedEventArgs e)
        {
            if (m_popupChanging) {
                return;
            }

            // Held for the whole close so any Opened or Click raised while IsOpen changes is
            // ignored.
            m_popupChanging = true;

            if (m_currentPopup != null) {
                m_currentPopup.IsOpen = false;
                m_currentPopup = null;

                // if you don't set handled, the popup will never close because it receives
                // the event and the popup closes but the mouse is still over the popup so it is reopened.
                e.Handled = true;
            }
            m_popupChanging = false;
        }

        #endregion
    }
}
