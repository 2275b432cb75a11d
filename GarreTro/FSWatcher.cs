/*
 * Wraps a FileSystemWatcher so changes under a directory are reported through three events: one
 * per change, one for log text and one for exceptions thrown by subscribers. Initialize creates
 * and starts the underlying watcher. Changed, Created and Deleted share one callback and renames
 * use another; both drop paths matching Exclusions, then log and raise the change as an
 * FSEventArgs. Each subscriber is invoked separately so one failure does not stop the rest, and
 * failures go to the exception event. FSEventArgs offers name tests that ignore case and slash
 * direction and check the new name and, for renames, the old one.
 */
using System.IO;

namespace GarreTro;

// ************************************************************************************************
/// <summary>
/// Encapuslates the FileSystemWatcher Class.  Adapted from:
/// http://support.microsoft.com/kb/911272
/// </summary>
// ************************************************************************************************
public class FSEventArgs : EventArgs
{
    public FSEventArgs(WatcherChangeTypes changeType, string fullPath, string name)
    {
        ChangeType = changeType;
        FullPath = fullPath;
        Name = name;
    }
    public FSEventArgs(WatcherChangeTypes changeType, string fullPath, string name, string oldFullPath, string oldName)
    {
        ChangeType = changeType;
        FullPath = fullPath;
        Name = name;
        OldFullPath = oldFullPath;
        OldName = oldName;
    }

    public WatcherChangeTypes ChangeType { get; }
    public string FullPath { get; }
    public string Name { get; }
    public string OldFullPath { get; }
    public string OldName { get; }

    public bool StartsWith(string str)
    {
        str = Process(str);
        var name = Process(Name);
        var oldname = Process(OldName);
        // For a rename, a match on either the new or the old name is enough.
        return name.StartsWith(str) || oldname.StartsWith(str);
    }
    public bool EndsWith(string str)
    {
        str = Process(str);
        var name = Process(Name);
        var oldname = Process(OldName);
        return name.EndsWith(str) || oldname.EndsWith(str);
    }
    public bool Contains(string str)
    {
        str = Process(str);
        var name = Process(Name);
        var oldname = Process(OldName);
        return name.Contains(str) || oldname.Contains(str);
    }
    public bool IsEqualTo(string str)
    {
        // the OldName has the change first in rename events
        str = Process(str);
        var name = Process(Name);
        var oldname = Process(OldName);
        return string.Compare(name, str) == 0 || string.Compare(oldname, str) == 0;
    }
    private string Process(string str)
    {
        // Both sides are lower-cased, backslashes become forward slashes, and null becomes "".
        // This keeps the missing OldName of non-rename events from throwing.
        return str?.ToLower()?.Replace(@"\", "/") ?? "";
    }

}
public class FSWatcher : IDisposable
{
    // Define a Class Member Event of type FSWatcherChange
    public event FSWatcherChange OnFSWatcherChangeEvent = (caller, args) => { };
    /// <summary>
    /// Each event starts with a no-op subscriber, so it is never null and GetInvocationList always
    /// returns at least one delegate.
    /// </summary>
    public event FSWatcherException OnFSWatcherExceptionEvent = (caller, ex) => { };
    public event FSWatcherLogging OnFSWatcherLoggingEvent = (caller, msg) => { };

    /// <summary>
    /// The active watcher. It is null before Initialize and after Stop or Dispose, and Initialize
    /// can be called again to start a new one.
    /// </summary>
    private FileSystemWatcher? m_watcher = null;
    /// <summary>
    /// Holds plain, case-sensitive substring tests against full paths.
    /// </summary>
    public List<string> Exclusions { get; } = new List<string>();
    public string? Path { get; private set; }
    public bool IncludeSubdirectories { get; private set; }
    public bool RethrowExceptions { get; set; } = false;

    public FSWatcher()
    {
        IncludeSubdirectories = true;
    }

    // Call Dispose [rather than calling Stop.]
    public void Dispose()
    {
        m_watcher?.Dispose();
        m_watcher = null;
    }

    // Stop and Dispose of the File Watcher
    public void Stop()
    {
        // Stop and Dispose do the same thing; Path and IncludeSubdirectories keep their last
        // values.
        m_watcher?.Dispose();
        m_watcher = null;
    }

    // Initialize the File System Watcher with Filters, Events
    public bool Initialize(string path, string? filter, bool includeSubdirectories)
    {
        // A missing directory returns false before any state changes, leaving a running watcher
        // untouched.
        if (!Directory.Exists(path))
        {
            return false;
        }
        Path = path;
        IncludeSubdirectories = includeSubdirectories;

        // Dispose if it exists
        m_watcher?.Dispose();

        // FileSystemWatcher
        m_watcher = new FileSystemWatcher();

        // Watch the Current Directory
        m_watcher.Path = Path;

        // Watch for changes related to the File/Folder Writes, Attributes and Names
        m_watcher.NotifyFilter =
            NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite |
            NotifyFilters.LastAccess;

        m_watcher.IncludeSubdirectories = includeSubdirectories;
        // Without a nonblank filter the watcher keeps its default filter.
        if (!string.IsNullOrWhiteSpace(filter))
        {
            m_watcher.Filter = filter;
        }

        // Register Class Events
        m_watcher.Changed += new FileSystemEventHandler(OnChanged);
        // Changed, Created and Deleted share OnChanged; subscribers tell them apart by ChangeType.
        m_watcher.Created += new FileSystemEventHandler(OnChanged);
        m_watcher.Deleted += new FileSystemEventHandler(OnChanged);
        m_watcher.Renamed += new RenamedEventHandler(OnRenamed);

        // Start the File System Watcher
        m_watcher.EnableRaisingEvents = true;

        return true;
    }

    // Define the member function to trigger the Event (with Event Args)
    private void OnChanged(object source, FileSystemEventArgs e)
    {
        foreach (var excl in Exclusions)
        {
            // The test is on the full path, so an exclusion "obj" also skips a file inside a
            // folder named "objects".
            if (e.FullPath.Contains(excl)) return;
        }

        // Logging runs first. With RethrowExceptions set, a failing log subscriber throws here and
        // the change event for this path is never raised.
        RaiseLogging(e.ChangeType.ToString() + " - " + e.Name);
        RaiseEvent(new FSEventArgs(e.ChangeType, e.FullPath, e.Name));
    }

    // Define the member function to trigger the Event (with Event Args)
    private void OnRenamed(object source, RenamedEventArgs e)
    {
        foreach (var excl in Exclusions)
        {
            // A rename is skipped if either its new or its old path matches an exclusion.
            if (e.FullPath.Contains(excl) || e.OldFullPath.Contains(excl)) return;
        }
        RaiseLogging($"{e.ChangeType} - {e.OldName} - {e.Name}");
        RaiseEvent(new FSEventArgs(e.ChangeType, e.FullPath, e.Name, e.OldFullPath, e.OldName));
    }

    private void RaiseLogging(string msg)
    {
        List<Exception> exceptions = new List<Exception>();
        // DynamicInvoke wraps a subscriber's exception in TargetInvocationException, so that
        // wrapper is what the exception event and the AggregateException receive.
        foreach (Delegate? handler in OnFSWatcherLoggingEvent.GetInvocationList())
        {
            try
            {
                handler?.DynamicInvoke(this, msg);
            }
            catch (Exception ex)
            {
                SendEventExceptionEvent(ex);
                if (RethrowExceptions)
                {
                    exceptions.Add(ex);
                }
            }
        }
        // Every subscriber runs before anything is thrown. The AggregateException then leaves
        // through the FileSystemWatcher callback that called OnChanged or OnRenamed.
        if (RethrowExceptions && exceptions.Any())
        {
            throw new AggregateException(exceptions);
        }
    }
    private void RaiseEvent(FSEventArgs args)
    {
        List<Exception> exceptions = new List<Exception>();
        // Same pattern as RaiseLogging: later change subscribers still run after an earlier one
        // fails.
        foreach (Delegate? handler in OnFSWatcherChangeEvent.GetInvocationList())
        {
            try
            {
                handler?.DynamicInvoke(this, args);
            }
            catch (Exception ex)
            {
                SendEventExceptionEvent(ex);
                if (RethrowExceptions)
                {
                    exceptions.Add(ex);
                }
            }
        }
        if (RethrowExceptions && exceptions.Any())
        {
            throw new AggregateException(exceptions);
        }
    }

    private void SendEventExceptionEvent(Exception e)
    {
        // Exceptions from exception subscribers are discarded, so reporting a failure never throws
        // or re-enters this method.
        foreach (Delegate? handler in OnFSWatcherExceptionEvent.GetInvocationList())
            try
            {
                handler?.DynamicInvoke(this, e);
            }
            catch (Exception)
            { }
    }
}
