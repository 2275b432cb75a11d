/*
 * Appends each entry as one line to a text file through the LogSerializer queue. The path is
 * converted to the platform's separators and made absolute, and missing directories are created.
 * At startup the file is either emptied or trimmed to the last limitLineCount lines, and trimming
 * repeats after every write unless limitOnlyOnStart is set. Each write is retried while the file
 * cannot be opened.
 */
using System.Runtime.InteropServices;
using System.Threading;
using IO = System.IO;

namespace GarreTro;

#region FileLogger

public class FileLogger : LogSerializer, ILogger
{
    public string FilePath { get; set; }

    public FileLogger(string filePath, bool clear = false, bool multithreaded = true, int limitLineCount = -1, bool limitOnlyOnStart = false, string newLine = "\r\n") : 
        base(multithreaded)
    {
        // On Linux "logs\\app.txt" becomes "logs/app.txt" and is then resolved against the current
        // directory.
        FilePath = ResolvePath(NormalizePath(filePath));
        
        IO.Directory.CreateDirectory(IO.Path.GetDirectoryName(FilePath) ?? string.Empty);

        m_limitLineCount = limitLineCount;
        m_limitOnlyOnStart = limitOnlyOnStart;
        m_newLine = newLine;

        // Trimming with isStartup true applies the line limit even when limitOnlyOnStart is set.
        if (clear)
            Clear();
        else
            LimitFile(true);
    }

    public bool CollectAllMessages { get; set; } = false;

    public void Flush() { DoFlush(); }

    public void Log(ILogData logData) => StoreLog(logData);

    public override  void DoLog(ILogData logData)
    {
        // ToString renders the entry with no level prefix, and m_newLine ends each entry. A null
        // entry writes only a newline.
        WriteTextToFile(logData?.ToString() + m_newLine, append: true);
        LimitFile();
    }
    public List<ILogData>? LogHistory => Logger.LogHistory;

    public void Clear()
    {
        WriteTextToFile("", false);
    }

    #region Private Vars

    private readonly int m_limitLineCount;
    private readonly bool m_limitOnlyOnStart;
    private readonly string m_newLine;
    private readonly object m_lock = new();
    /// <summary>
    /// FileMode.Create truncates or creates the file, while Append adds to its end. If every
    /// attempt fails, the text is dropped without an exception reaching the caller.
    /// </summary>
    public void WriteTextToFile(string text, bool append = false)
    {
        Action<string, bool> dowrite = (textTmp, appendTmp) =>
        {
            // m_lock is also taken by LimitFile, so a write and a trim in this instance never
            // interleave.
            lock(m_lock)
            {
                var mode = appendTmp ? IO.FileMode.Append : IO.FileMode.Create;
                using IO.TextWriter tw = new IO.StreamWriter(IO.File.Open(FilePath, mode));
                tw.Write(textTmp);
            }
        };

        for (var tryCount = 0; tryCount < 18000; tryCount++) //limit to about 15 minutes
            try
            {
                dowrite(text, append);
                return;
            }
            catch (Exception)
            {
                Thread.Sleep(50);
            }
    }

    /// <summary>
    /// A limit of zero or less disables trimming, and a missing file is created empty. With a limit
    /// of 1000 and 1005 lines, the first 5 lines are removed.
    /// </summary>
    private void LimitFile(bool isStartup = false)
    {
        lock (m_lock)
        {
            if (!IO.File.Exists(FilePath))
                Clear();
            else if ((isStartup || !m_limitOnlyOnStart) && m_limitLineCount > 0)
            {
                var data = IO.File.ReadAllLines(FilePath).ToList();
                if (data.Count > m_limitLineCount)
                {
                    data.RemoveRange(0, data.Count - m_limitLineCount);
                    IO.File.WriteAllLines(FilePath, data);
                }
            }
        }
    }

    private string? NormalizePath(string? path)
    {
        //convert the path do windows or linux delimiter rules; don't use the unix alt delimiter because it mucks jazz up
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            return path?.Replace('/', '\\').Trim();
        return path?.Replace('\\', '/').Trim();
    }

    private string ResolvePath(string? path)
    {
        return IO.Path.GetFullPath(path ?? string.Empty);
    }
    #endregion
}
#endregion
