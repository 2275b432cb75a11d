/*
 * Interop types shared with native license code: LicenseDlgData holds dialog options, a fixed
 * block of license entries and an embedded SOLOData, with enums for product, skin and license
 * source. Sequential layout, Pack = 8 and Unicode strings fix every field offset, so order, types
 * and SizeConst values must match the native side.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace ProductIfaceDlg
{
    /// <summary>
    /// Each value crosses the boundary as an int, so the explicit numbers form part of the
    /// contract.
    /// </summary>
    public enum PELRAVELProdId
    {
        MSCAD = 0,
        Map360 = 1,
        InCAD = 2,
        EmbeddedCAD = 3,
        StarNet = 4,
        AlrinorCAD = 5,
        AlrinorStar = 6,
        InCAD_BRX = 7
    };

    /// <summary>
    /// Mirrors PELRAVELProdId value for value, so a product id maps to the skin with the same number.
    /// </summary>
    public enum Skin
    {
        MSCAD = 0,
        Map360 = 1,
        InCAD = 2,
        EmbeddedCAD = 3,
        StarNet = 4,
        AlrinorCAD = 5,
        AlrinorStar = 6,
        InCAD_BRX = 7
    };

    /// <summary>
    /// SOLO_NONE is -1, below every other member, so it cannot collide with a real state.
    /// </summary>
    public enum LicenseSource
    {
        SOLO_NONE = -1,
        SOLO_EXPIRED = 0,
        SOLO_DEMO = 1,
        SOLO_PERPETUAL = 2,
        SOLO_SUBSCRIPTION = 3,
        SOLO_STANDALONE = 4,
        SOLO_FLOATINGPERPETUAL = 5,
        SOLO_FLOATINGSUBSCRIPTION = 6,
        USB_LOCAL = 7,
        USB_NETWORK = 8,
        CLM_FLOATING = 9,
        CLM_NODELOCKED = 10,
    }

    /// <summary>
    /// For marshaling across C++/CLI and C#, HMODULE == IntPtr
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Unicode)]
    public struct LicenseDlgData
    {
        /// <summary>
        /// Without a MarshalAs override, each bool field marshals as a 4-byte Win32 BOOL.
        /// </summary>
        public readonly bool    hasProductLevels;
        public readonly IntPtr  licenseHandle;
        public readonly IntPtr  parentWnd;
        public readonly bool    isChangeLicense;
        public readonly bool    skipDlg;
        public readonly bool    runInExpiredMode;

        public readonly PELRAVELProdId   productId;

        public readonly bool    enableUSB;
        public readonly bool    enableCLM;
        public readonly bool    enableSOLO;

        /// <summary>
        /// ByValArray always marshals exactly 75 inline entries, regardless of licenseCount.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = LicenseConstants.CEXPR_MaxLicenses)]
        public readonly LicenseDetails[]    licenses;

        public readonly int licenseCount;

        public readonly SOLOData    activationData;

        public readonly int notificationMsg;

        /// <summary>
        /// SizeConst counts the terminator, so at most 49 characters fit; longer strings are
        /// truncated.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = LicenseConstants.CEXPR_MaxCLMHostLen)]
        public string clmHost;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = LicenseConstants.CEXPR_MaxServersLen)]
        public string servers;

        /// <summary>
        /// Currently selected license index.
        /// </summary>
        public int selectedLicenseIdx;

        /// <summary>
        /// Sized by the file-path constant: 512 characters, 1024 bytes under Unicode.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = LicenseConstants.CEXPR_MaxFilePathLen)]
        public string languageCode;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Unicode)]
    public struct SOLOData
    {
        public readonly IntPtr  licenseHandle;

        public readonly bool    hasValidLicense;

        public readonly bool    hasDeactivatableLicense;

        public readonly int     daysRemaining;

        public readonly bool    expired;

        public readonly bool    accessible;

        public readonly int     numAvailable;

        public readonly int     totalAvailable;

        public readonly int     checkoutMinsRemaining;

        public readonly bool    isCheckedOut;

        /// <summary>
        /// 2000 Unicode characters make a 4000-byte buffer, the largest field of SOLOData.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = LicenseConstants.CEXPR_MaxLicCustLen)]
        public readonly string  licenseCustomer;
    }
}
