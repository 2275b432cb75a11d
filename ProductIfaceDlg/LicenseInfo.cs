using GarreTro;

namespace ProductIfaceDlg
{
    /// <summary>
    /// One row of the licence lists: what the view shows of a host licence, and whether it is the
    /// selected one.
    /// </summary>
    public class LicenseInfo : ObservableObject
    {
        private bool m_propSelected;

        public LicenseInfo(int licenseIdx, LicenseDetails details, bool enabled, bool selected)
        {
            LicenseIdx = licenseIdx;
            Source = details.source;
            Edition = details.edition;
            Version = details.version;
            Expires = details.expire;
            NumAvailable = details.numAvailable;
            Enabled = enabled;
            m_propSelected = selected;
        }

        /// <summary>
        /// The licence's index in the host's licenses array.
        /// </summary>
        public int LicenseIdx { get; }
        public LicenseSource Source { get; }
        public string SourceName => LicenseData.GetSourceName(Source);
        public string Edition { get; }
        public string Version { get; }
        public string Expires { get; }
        public int NumAvailable { get; }

        /// <summary>
        /// False for a licence that cannot be run: expired, unreachable, or without a free seat.
        /// </summary>
        public bool Enabled { get; }

        public bool Selected
        {
            get => m_propSelected;
            set => SetProperty(ref m_propSelected, value);
        }
    }
}
