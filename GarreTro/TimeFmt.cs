namespace GarreTro;

/// <summary>
/// Duration layouts: h = hours, m = minutes, s = seconds, i = milliseconds.
/// </summary>
public enum TimeFmt
{
    hmsi,
    hms,
    hm,
}
