/*
 * True when the license usage mode is design time or the entry assembly's name contains XDesProc.
 */
using System.ComponentModel;
using System.Reflection;

namespace GarreTro;

public static class Designer {
    public static bool IsRunningInVisualStudioDesigner => LicenseManager.UsageMode == LicenseUsageMode.Designtime || Assembly.GetEntryAssembly().FullName.Contains("XDesProc");
}
