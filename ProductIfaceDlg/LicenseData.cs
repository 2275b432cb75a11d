using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using ProductIfaceDlg.Properties;

namespace ProductIfaceDlg
{
    /// <summary>
    /// The dialog's copy of the host's LicenseDlgData, with the licence rows that the views list. The
    /// selection, servers and CLM host set here go back to the host with the copy.
    /// </summary>
    public class LicenseData : ILicenseData
    {
        private LicenseDlgData m_data;

        public LicenseData(LicenseDlgData data)
        {
            m_data = data;
            SD = data.activationData;
            BuildLicenseLists();
        }

        public LicenseDlgData Data => m_data;

        public SOLOData SD { get; set; }

        /// <summary>
        /// Every licence of the host, each at its LicenseIdx; the USB and CLM lists hold the same
        /// rows for those sources.
        /// </summary>
        public ObservableCollection<LicenseInfo> Licenses { get; } = [];
        public ObservableCollection<LicenseInfo> LicensesUSB { get; } = [];
        public ObservableCollection<LicenseInfo> LicensesCLM { get; } = [];

        public int SelectedProdIdx => m_data.selectedLicenseIdx;

        /// <summary>
        /// A local key is attached; without one the USB licences come from the network servers.
        /// </summary>
        public bool IsUSBLocal => LicensesUSB.Any(li => li.Source == LicenseSource.USB_LOCAL);
        public bool IsUSBNetwork => !IsUSBLocal;

        public int DaysRemaining => SD.daysRemaining;

        public bool IsExpired => GetSelectedLicense(false, out int idx) ? m_data.licenses[idx].expired : SD.expired;

        public string SelectedEditionName(bool onSOLOPage) =>
            GetSelectedLicense(onSOLOPage, out int idx) ? m_data.licenses[idx].edition : string.Empty;

        public string SelectedSourceName(bool onSOLOPage) => GetSourceName(SelectedSource(onSOLOPage));

        public LicenseSource SelectedSource(bool onSOLOPage) =>
            GetSelectedLicense(onSOLOPage, out int idx) ? m_data.licenses[idx].source : LicenseSource.SOLO_NONE;

        /// <summary>
        /// The SOLO page's licence is the first with a SOLO source; false, with empty details, when
        /// there is none.
        /// </summary>
        public bool GetSOLOLicense(out LicenseDetails details)
        {
            int idx = FindSOLOLicense();
            details = (idx >= 0) ? m_data.licenses[idx] : default;
            return idx >= 0;
        }

        /// <summary>
        /// On the SOLO page the SOLO licence, else (or when there is none) the selected one; false
        /// when the index names no licence.
        /// </summary>
        public bool GetSelectedLicense(bool onSOLOPage, out int idx)
        {
            idx = onSOLOPage ? FindSOLOLicense() : -1;
            if (idx < 0)
                idx = m_data.selectedLicenseIdx;
            return (idx >= 0) && (idx < m_data.licenseCount);
        }

        public void UpdateSelectedLicense(int idx)
        {
            m_data.selectedLicenseIdx = idx;
            foreach (var li in Licenses)
                li.Selected = (li.LicenseIdx == idx);
        }

        public void SelectSOLO()
        {
            int idx = FindSOLOLicense();
            if (idx >= 0)
                UpdateSelectedLicense(idx);
        }

        public void SetCLMHost(string? host) => m_data.clmHost = host ?? string.Empty;

        public void SetServers(string servers) => m_data.servers = servers;

        /// <summary>
        /// Hands the held copy, with its servers, CLM host and selection, to the host and takes back
        /// the host's current licences; reacquire makes the host fetch the entitlements again.
        /// </summary>
        public void RefreshLicenseData(bool reacquire)
        {
            var data = m_data;
            if (RefreshLicenseDlgData(m_data.licenseHandle, reacquire, ref data))
            {
                m_data = data;
                SD = data.activationData;
                BuildLicenseLists();
            }
        }

        public static string GetSourceName(LicenseSource source) => source switch
        {
            LicenseSource.SOLO_EXPIRED => Resources.LicenseSource_SOLO_Expired,
            LicenseSource.SOLO_DEMO => Resources.LicenseSource_SOLO_Demo,
            LicenseSource.SOLO_PERPETUAL => Resources.LicenseSource_SOLO_Perpetual,
            LicenseSource.SOLO_SUBSCRIPTION => Resources.LicenseSource_SOLO_Subscription,
            LicenseSource.SOLO_STANDALONE => Resources.LicenseSource_SOLO_Standalone,
            LicenseSource.SOLO_FLOATINGPERPETUAL => Resources.LicenseSource_SOLO_Floating_Perpetual,
            LicenseSource.SOLO_FLOATINGSUBSCRIPTION => Resources.LicenseSource_SOLO_Floating_Subscription,
            LicenseSource.USB_LOCAL => Resources.LicenseSource_USB_Local,
            LicenseSource.USB_NETWORK => Resources.LicenseSource_USB_Networked,
            LicenseSource.CLM_FLOATING => Resources.LicenseSource_CLM_Floating,
            LicenseSource.CLM_NODELOCKED => Resources.LicenseSource_CLM_Node_Locked,
            _ => Resources.Not_Licensed,
        };

        private void BuildLicenseLists()
        {
            Licenses.Clear();
            LicensesUSB.Clear();
            LicensesCLM.Clear();

            for (int i = 0; i < m_data.licenseCount; ++i)
            {
                var lic = m_data.licenses[i];
                // The view model's rule for a licence that may stay selected.
                bool enabled = !lic.expired && lic.accessible && ((lic.numAvailable > 0) || m_data.isChangeLicense);
                var info = new LicenseInfo(i, lic, enabled, i == m_data.selectedLicenseIdx);

                Licenses.Add(info);
                if (lic.source is LicenseSource.USB_LOCAL or LicenseSource.USB_NETWORK)
                    LicensesUSB.Add(info);
                else if (lic.source is LicenseSource.CLM_FLOATING or LicenseSource.CLM_NODELOCKED)
                    LicensesCLM.Add(info);
            }
        }

        private int FindSOLOLicense()
        {
            for (int i = 0; i < m_data.licenseCount; ++i)
                if (m_data.licenses[i].source is >= LicenseSource.SOLO_EXPIRED and <= LicenseSource.SOLO_FLOATINGSUBSCRIPTION)
                    return i;
            return -1;
        }

        #region DLL Import

        /// <summary>
        /// The host's licence data for the dialog; the only ProductLevels.dll entry that the dialog
        /// adds, since no other call hands fresh licences back.
        /// </summary>
        [DllImport("ProductLevels.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool RefreshLicenseDlgData(IntPtr licenseClassHandle, bool reacquire, ref LicenseDlgData data);

        #endregion
    }
}
