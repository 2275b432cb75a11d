/*
 * Fixed capacities, in elements or characters, that size the inline arrays and strings of the
 * marshaled license structs; changing one changes the size and field offsets of every struct that
 * uses it.
 */
namespace ProductIfaceDlg
{
    public static class LicenseConstants
    {
        public const int CEXPR_MaxLicenses = 75;
        public const int CEXPR_MaxServersLen = 100;
        public const int CEXPR_MaxEditionLen = 50;
        public const int CEXPR_MaxUniqueIdLen = 60;
        public const int CEXPR_MaxVersionLen = 15;
        public const int CEXPR_MaxExpireLen = 15;
        public const int CEXPR_MaxLicCustLen = 2000;
        public const int CEXPR_MaxCLMHostLen = 50;
        public const int CEXPR_MaxLicDetailsLen = 2000;
        public const int CEXPR_MaxFilePathLen = 512;
    }
}
