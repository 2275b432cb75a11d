namespace GarreTro;

/// <summary>
/// What the static Logger calls on the factory behind it.
/// </summary>
public interface ILogFactory
{
    void AddLogger(ILogger logger);
    void Log(string message, LogLevel level, bool isProfile, bool skipTimes, LoggerId loggerId, string origin, string filePath, int lineNumber);
    void Flush();
    List<ILogData>? LogHistory { get; }
}
