namespace GarreTro;

/// <summary>
/// The lowest LogLevel that the loggers receive; the numbers match LogLevel's.
/// </summary>
public enum LogOutputLevel
{
    Debug = LogLevel.Debug,
    Verbose = LogLevel.Verbose,
    Informative = LogLevel.Informative,
    Warning = LogLevel.Warning,
    Error = LogLevel.Error,
}
