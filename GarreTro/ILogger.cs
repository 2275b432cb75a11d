namespace GarreTro;

/// <summary>
/// An output that the log factory fans each entry out to.
/// </summary>
public interface ILogger
{
    /// <summary>
    /// When set, the logger receives every entry, whatever the factory's level filter.
    /// </summary>
    bool CollectAllMessages { get; }
    void Log(ILogData logData);
    void Flush();
    void Clear();
    List<ILogData>? LogHistory { get; }
}
