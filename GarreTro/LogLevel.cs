namespace GarreTro;

/// <summary>
/// Ordered from least to most important, so a level passes the factory's filter when its number
/// is at least the filter's.
/// </summary>
public enum LogLevel
{
    Debug,
    Verbose,
    Informative,
    Warning,
    Error,
    Success,
    Hilight,
}
