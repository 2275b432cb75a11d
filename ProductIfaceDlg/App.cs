using System.Windows.Threading;

namespace ProductIfaceDlg
{
    /// <summary>
    /// Dialog-wide state that the licence dialog's start sets from the host's LicenseDlgData.
    /// </summary>
    public static class App
    {
        /// <summary>
        /// True when the host has its ProductLevels.dll, which every licence call goes to.
        /// </summary>
        public static bool HasProductLevels { get; set; }

        public static Skin Skin { get; set; }

        /// <summary>
        /// The host thread's dispatcher, which runs the dialog's windows; set by the dialog's start.
        /// </summary>
        public static Dispatcher UiDispatcher { get; set; } = null!;
    }
}
