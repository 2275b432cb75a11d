namespace GarreTro;

/// <summary>
/// Date and time layouts: Y = year, M = month, D = day, h = hours, m = minutes, s = seconds,
/// i = milliseconds.
/// </summary>
public enum DateFmt
{
    YMDhmsi,
    YMDhms,
    YMDhm,
    YMDh,
    YMD,
    hmsi,
    hms,
    hm,
}
