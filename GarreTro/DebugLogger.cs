/*
 * Sends each entry to the debugger's output through the LogSerializer queue, prefixing it with a
 * word chosen by its level. Clear writes a separator line instead of erasing anything.
 */
using System.Diagnostics;

namespace GarreTro;

public class DebugLogger : LogSerializer, ILogger
{
    public bool CollectAllMessages { get; set; } = false;

    public DebugLogger() : base(multithreaded: true) {}
    
    public void Flush() { DoFlush(); }
    public void Log(ILogData logData) => StoreLog(logData);

    public override void DoLog(ILogData logData)
    {
        string? prefix = null;
        // Levels without a case, including Informative, get no prefix. A null entry is treated as
        // Informative and writes a null line.
        switch (logData?.Level ?? LogLevel.Informative)
        {
            case LogLevel.Debug: prefix = "information"; break;
            case LogLevel.Verbose: prefix = "verbose"; break;
            case LogLevel.Warning: prefix = "warning"; break;
            case LogLevel.Error: prefix = "error"; break;
            case LogLevel.Success: prefix = "-----"; break;
            case LogLevel.Hilight: prefix = "-----"; break;
        }

        Debug.WriteLine(logData?.ToLogString(prefix));
    }

    public List<ILogData>? LogHistory => Logger.LogHistory;

    public void Clear()
    {
        Debug.WriteLine(StringTools.BreakLine());
    }
}
