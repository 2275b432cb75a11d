using System.Runtime.InteropServices;

namespace ProductIfaceDlg
{
    /// <summary>
    /// One licence as the host reports it; marshaled by value inside LicenseDlgData's licenses array,
    /// so the string sizes come from LicenseConstants.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Unicode)]
    public struct LicenseDetails
    {
        public readonly LicenseSource source;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = LicenseConstants.CEXPR_MaxEditionLen)]
        public readonly string edition;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = LicenseConstants.CEXPR_MaxUniqueIdLen)]
        public readonly string uniqueId;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = LicenseConstants.CEXPR_MaxVersionLen)]
        public readonly string version;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = LicenseConstants.CEXPR_MaxExpireLen)]
        public readonly string expire;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = LicenseConstants.CEXPR_MaxLicDetailsLen)]
        public readonly string details;

        public readonly bool expired;

        public readonly bool accessible;

        public readonly int numAvailable;
    }
}
