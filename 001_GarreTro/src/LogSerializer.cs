using System.Collections.Concurrent;

using Task = System.Threading.Tasks.Task;

namespace GarreTro;

/// <summary>
/// Queues log entries and passes each to DoLog, either on a background task or inline on the
/// caller's thread.
/// </summary>
public abstract class LogSerializer
{
    public LogSerializer(bool multithreaded = true)
    {
        Multithreaded = multithreaded;

        if (Multithreaded)
            m_handleLogsTask = (Task.Run(HandleLogs))
                .ContinueWith((s) => { m_cancelSource.Cancel(); DoFlush(); m_cancelSource.Cancel(); m_csIsDisposed = true; m_cancelSource.Dispose(); });
    }
    ~LogSerializer()
    {
        m_cancelSource.Cancel();
    }

    protected void StoreLog(ILogData logData)
    {
        // A null entry becomes an empty entry instead of being dropped, so blank lines stay in the
        // output.
        m_logQueue.Add(logData ?? BaseLogData.EmptyLog()); //needs to keep blank lines

        if (!Multithreaded)
            HandleLogs(); //just do it here if we're not doing multithreaded 
    }
    private bool TestCancel()
    {
        return m_csIsDisposed || m_cancelSource.IsCancellationRequested || m_cancelSource.Token.IsCancellationRequested;
    }
    protected void HandleLogs()
    {
        // A flush with nothing queued returns at once, which keeps Take from blocking.
        if (m_flushing && m_logQueue.Count == 0) return;

        while (true)
        {
            //do this after return/flushing handling
            if (TestCancel()) return;

            // Blocks until an entry arrives or cancellation is requested.
            var logData = m_logQueue.Take(m_cancelSource.Token);
            DoLog(logData);

            //should empty out queue but not include new items
            if (m_flushing)
            {
                if (m_logQueue.Count == 0)
                    return;

                // Short pause so entries still arriving can be included in the flush.
                Thread.Sleep(10); //wait for new data
            }

            //non threaded needs to empty out queue 
            if (!Multithreaded && m_logQueue.Count == 0)
                return;

        }
    }
    protected void DoFlush()
    {
        // Inline mode already writes every entry during StoreLog, so there is nothing to flush.
        if (!Multithreaded)
            return;

        m_flushing = true;
        HandleLogs();
        m_flushing = false;
    }


    public abstract void DoLog(ILogData logData);

    #region Private Vars

    private BlockingCollection<ILogData> m_logQueue = new BlockingCollection<ILogData>(new ConcurrentQueue<ILogData>());
    
    private CancellationTokenSource m_cancelSource = new();
    private bool m_csIsDisposed = false;
    private bool m_flushing = false;
    private Task? m_handleLogsTask;

    protected bool Multithreaded { get; }


    #endregion
}
