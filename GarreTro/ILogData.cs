namespace GarreTro;

/// <summary>
/// One log entry as the loggers see it: its level and its formatted text.
/// </summary>
public interface ILogData
{
    LogLevel Level { get; }
    string ToLogString(string? insertBeforeMsg = null);
}
