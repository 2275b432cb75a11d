namespace GarreTro;

#region HistoryLogger

/// <summary>
/// Keeps the newest entries in memory so that a logger added later can be given them.
/// </summary>
public class HistoryLogger : ILogger
{
    public bool CollectAllMessages { get; set; } = false;

    public HistoryLogger(int maxHistoryEntries)
    {
        m_maxHistoryEntries = maxHistoryEntries;
    }

    public void Log(ILogData logData)
    {
        lock (m_history)
        {
            m_history.Add(logData);
            // The oldest entries go first once the limit is passed.
            if (m_history.Count > m_maxHistoryEntries)
                m_history.RemoveRange(0, m_history.Count - m_maxHistoryEntries);
        }
    }

    public void Flush() { }

    public void Clear()
    {
        lock (m_history)
            m_history.Clear();
    }

    /// <summary>
    /// A copy, so callers can enumerate it while new entries arrive.
    /// </summary>
    public List<ILogData>? LogHistory
    {
        get
        {
            lock (m_history)
                return [.. m_history];
        }
    }

    /// <summary>
    /// Replays the stored entries, oldest first, into the given logger.
    /// </summary>
    public void DumpToLogger(ILogger logger)
    {
        List<ILogData>? history = LogHistory;
        history?.ForEach(logger.Log);
    }

    #region Private Vars

    private readonly int m_maxHistoryEntries;
    private readonly List<ILogData> m_history = [];

    #endregion
}
#endregion
