/*
 * Central logging entry point. It keeps a lock-guarded list of loggers that starts with a history
 * logger and a debug logger, followed by any passed in. Log builds one entry under the lock and
 * records its time, so the next entry's duration is measured from it. The entry goes to every
 * logger whose level passes the filter or that collects all messages, and NewLog is raised last.
 * Settings can be changed through the properties or all at once through Initialize.
 */
using System.Runtime.CompilerServices;

namespace GarreTro;

#region BaseLogFactory

public class BaseLogFactory : ILogFactory
{
    #region Parameters

    public LogOutputLevel LoggingLevel { get; set; } = defaultLoggingLevel;
    public bool IsMultiThreaded { get; set; } = defaultIsMultiThreaded;
    public bool IncludeLogOriginDetails { get; set; } = defaultIncludeLogOriginDetails;
    public bool IncludeTimestamp { get; set; } = defaultIncludeTimestamp;
    public bool IncludeDuration { get; set; } = defaultIncludeDuration;
    public bool IncludeProcessId { get; set; } = defaultIncludeProcessId;
    public int SpacesBeforeMessages { get; set; } = defaultSpacesBeforeMessages;

    #endregion

    /// <summary>
    /// Starts with a no-op handler so Invoke works when nobody has subscribed.
    /// </summary>
    public event Action<ILogData> NewLog = (details) => { }; //action - not function

    /// <summary>
    /// The history logger is created and added first so that every later AddLogger call can hand it
    /// the new logger through DumpToLogger. Duplicate loggers in the array are added only once.
    /// </summary>
    public BaseLogFactory(ILogger[]? loggers = null, int maxHistoryEntries = 500)
    {
        m_historyLogger = new HistoryLogger(maxHistoryEntries);
        AddLogger(m_historyLogger);

        AddLogger(new DebugLogger());

        if (loggers != null)
            foreach (var logger in loggers)
                AddLogger(logger);
    }


    /// <summary>
    /// The parameter defaults are the same constants as the property initializers, so calling
    /// Initialize() with no arguments restores every setting.
    /// </summary>
    public void Initialize(
        LogOutputLevel loggingLevel = defaultLoggingLevel,
        bool isMultiThreaded = defaultIsMultiThreaded,
        bool includeLogOriginDetails = defaultIncludeLogOriginDetails,
        bool includeTimestamp = defaultIncludeTimestamp,
        bool includeDuration = defaultIncludeDuration,
        bool includeProcessId = defaultIncludeProcessId,
        int spacesBeforeMessages = defaultSpacesBeforeMessages)
    {
        LoggingLevel = loggingLevel;
        IsMultiThreaded = isMultiThreaded;
        IncludeLogOriginDetails = includeLogOriginDetails;
        IncludeTimestamp = includeTimestamp;
        IncludeDuration = includeDuration;
        IncludeProcessId = includeProcessId;
        SpacesBeforeMessages = spacesBeforeMessages;
    }

    public void AddLogger(ILogger logger) //this needs to come after any history loggers have already been added 
    {
        // Skipped for the history logger itself, which would otherwise be handed to its own
        // DumpToLogger.
        if (logger != m_historyLogger)
            m_historyLogger?.DumpToLogger(logger);

        lock (m_loggersLock)
        if (!m_loggers.Contains(logger))
            m_loggers.Add(logger);
    }
    public void RemoveLogger(ILogger logger)
    {
        lock (m_loggersLock)
            if (m_loggers.Contains(logger))
                m_loggers.Remove(logger);
    }

    /// <summary>
    /// Asks the loggers in list order and returns the first non-null history, or null if none has
    /// one. The history logger is asked first because it was added first.
    /// </summary>
    public List<ILogData>? LogHistory
    {
        get
        {
            List<ILogData>? history = null;
            lock (m_loggersLock)
                m_loggers.ForEach((logger) =>
                {
                    if (history == null)
                    {
                        var loggerHistory = logger.LogHistory;
                        if (loggerHistory != null)
                            history = loggerHistory;
                    }
                });
            return history;
        }
    }

    public void Log(string message, LogLevel level = LogLevel.Informative, bool isProfile=false, bool skipTimes=false, LoggerId loggerId = LoggerId.Main, [CallerMemberName] string origin = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
    {
        //move to last time
        BaseLogData logData;
        // Building the entry and updating LastTimeStamp share one lock, so concurrent calls each
        // measure their duration from the entry created just before them.
        lock (m_loggersLock)
        {
            logData = new BaseLogData(message, level, LastTimeStamp, 
                includeTimeStamp: IncludeTimestamp && !skipTimes, 
                includeDuration: IncludeDuration && !skipTimes,
                includeProcessId: IncludeProcessId,
                spacesBeforeMessages: SpacesBeforeMessages,
                includeLogOriginDetails: isProfile || IncludeLogOriginDetails, 
                origin, filePath, lineNumber);
            // Updated even when skipTimes hides the times, so the next duration still starts from
            // this entry.
            LastTimeStamp = logData.TimeStamp;
        }

        lock (m_loggersLock)
            m_loggers.ForEach((logger) => 
            {
                // Compares the numeric values of LogLevel and LogOutputLevel. A logger with
                // CollectAllMessages receives every entry regardless of LoggingLevel.
                var isMessageAllowed = (int)level >= (int)LoggingLevel || logger.CollectAllMessages;
                if (isMessageAllowed)
                    logger.Log(logData);
            });

        // Raised for every entry, whatever its level, after all loggers have been called and
        // outside the lock.
        NewLog.Invoke(logData);
    }

    public void Flush()
    {
        lock (m_loggersLock)
            m_loggers.ForEach((logger) => logger.Flush());
    }

    public void ClearLogDisplay()
        {
            lock (m_loggersLock)
                m_loggers.ForEach((logger) => logger.Clear());
        }

    /// <summary>
    /// Forces origin details on and passes its own caller information through explicitly, so the
    /// reported origin is Profile's caller.
    /// </summary>
    public void Profile(string message="",  LogLevel level = LogLevel.Informative, bool skipTimes=false, LoggerId loggerId = LoggerId.Main, [CallerMemberName] string origin = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        => Log(message, level, isProfile:true, skipTimes:skipTimes, loggerId:loggerId, origin, filePath,lineNumber);

    #region Private Vars

    private const LogOutputLevel defaultLoggingLevel = LogOutputLevel.Informative;
    private const bool defaultIsMultiThreaded = true;
    private const bool defaultIncludeLogOriginDetails = false;
    private const bool defaultIncludeTimestamp = true;
    private const bool defaultIncludeDuration = false;
    private const bool defaultIncludeProcessId = false;
    private const int defaultSpacesBeforeMessages = 1;
    
    /// <summary>
    /// Derived classes that touch this list should hold m_loggersLock, as every method here does.
    /// </summary>
    protected List<ILogger> m_loggers = [];
    protected readonly object m_loggersLock = new object();
    /// <summary>
    /// Starts at construction time, so the first entry's duration counts from when the factory was
    /// created.
    /// </summary>
    protected DateTime LastTimeStamp { get; private set; } = DateTime.Now;
    private HistoryLogger? m_historyLogger = null;

    #endregion
}
#endregion
