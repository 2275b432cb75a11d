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
            // Its own thread, since HandleLogs blocks for the logger's lifetime and Flush waits on it.
            // Once it has ended, the entries still queued are written here.
            m_handleLogsTask = (Task.Factory.StartNew(HandleLogs, TaskCreationOptions.LongRunning))
                .ContinueWith((s) => { m_cancelSource.Cancel(); while (m_logQueue.TryTake(out var rest)) DoLog(rest); m_cancelSource.Cancel(); m_csIsDisposed = true; m_cancelSource.Dispose(); });
    }
    ~LogSerializer()
    {
        m_cancelSource.Cancel();
    }

    protected void StoreLog(ILogData logData)
    {
        // A null entry becomes an empty entry instead of being dropped, so blank lines stay in the
        // output.
        Interlocked.Increment(ref m_stored);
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
        while (true)
        {
            if (TestCancel()) return;

            // Blocks until an entry arrives or cancellation is requested.
            var logData = m_logQueue.Take(m_cancelSource.Token);
            DoLog(logData);
            Interlocked.Increment(ref m_written);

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

        // Only the background task writes, so order holds; this waits until it has written every
        // entry stored before the flush, or until it has stopped.
        var target = Interlocked.Read(ref m_stored);
        while (Interlocked.Read(ref m_written) < target && !TestCancel())
            Thread.Sleep(1);
    }


    public abstract void DoLog(ILogData logData);

    #region Private Vars

    private BlockingCollection<ILogData> m_logQueue = new BlockingCollection<ILogData>(new ConcurrentQueue<ILogData>());
    
    private CancellationTokenSource m_cancelSource = new();
    private bool m_csIsDisposed = false;
    private long m_stored = 0;
    private long m_written = 0;
    private Task? m_handleLogsTask;

    protected bool Multithreaded { get; }


    #endregion
}
