using System.Runtime.CompilerServices;

namespace GarreTro;

#region Logger

/// <summary>
/// Static entry to the process' log factory: callers add their loggers to Factory, or set their
/// own factory, and log from anywhere.
/// </summary>
public static class Logger
{
    public static ILogFactory Factory { get; set; } = new BaseLogFactory();

    public static List<ILogData>? LogHistory => Factory.LogHistory;

    public static void Log(string message, LogLevel level = LogLevel.Informative, [CallerMemberName] string origin = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        => Factory.Log(message, level, false, false, LoggerId.Main, origin, filePath, lineNumber);

    public static void LogSuccess(string message, [CallerMemberName] string origin = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        => Log(message, LogLevel.Success, origin, filePath, lineNumber);

    public static void Flush() => Factory.Flush();
}
#endregion
