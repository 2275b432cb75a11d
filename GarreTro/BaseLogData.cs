/*
 * Builds one immutable log entry and renders it as text. The constructor splits the message on
 * linefeeds, escapes each line and stores either an explicit duration or the time since the
 * previous entry. ToLogString then assembles the optional process id, timestamp and duration, an
 * optional prefix, the indent and the text lines. Lines after the first are aligned under the
 * first one, and origin details are appended when requested.
 */
using System.Diagnostics;

namespace GarreTro;

#region BaseLogData

public class BaseLogData : ILogData
{
    /// <summary>
    /// Set by the initializer before either constructor body runs, so the first constructor can
    /// already subtract from it; the second constructor overwrites it.
    /// </summary>
    public DateTime TimeStamp { get; } = DateTime.Now;
    public TimeSpan Duration { get; private set; }
    public List<string> MessageLines { get; private set; }
    public LogLevel Level { get; private set; }
    public bool IncludeTimeStamp { get; private set; }
    public bool IncludeDuration { get;private set; }
    public bool IncludeProcessId { get;private set; }
    public int SpacesBeforeMessages { get;}
    public bool IncludeLogOriginDetails { get;private set; }
    public string? Origin { get; private set; }
    public string? FilePath { get; private set; }
    public int LineNumber { get; private set; }
    /// <summary>
    /// Path.GetFileName keeps only the file name, e.g. "/src/App/Main.cs" becomes "Main.cs"; a null
    /// FilePath gives an empty name.
    /// </summary>
    public string DebugStr => $"{Path.GetFileName(FilePath)} -> {Origin}() -> Line {LineNumber}";
    /// <summary>
    /// ToLocalTime leaves a local DateTime.Now value unchanged and converts a UTC time passed to
    /// the second constructor.
    /// </summary>
    public string TimeStampStr => TimeStamp.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
    /// <summary>
    /// Empty when durations are off or the formatted text is blank; otherwise the padded duration
    /// wrapped in parentheses.
    /// </summary>
    public string DurationStr
    {
        get
        {
            var dur = "";
            if (IncludeDuration)
            {
                dur = EventTimer.GetDurationPadded(Duration, true, true);
                if (!String.IsNullOrWhiteSpace(dur))
                    dur = $"({dur})";
            }
            return dur;
        }
    }


    /// <summary>
    /// Keeps printable ASCII from space to '~' and replaces anything else with its code in
    /// brackets, so a tab becomes "[\9]". An empty line stays empty.
    /// </summary>
    private static string FixSpecialChars(string text)
    {
        var ret = "";

        foreach (var ch in text)
        {
            if (ch >= ' ' && ch <= '~')
                ret += $"{ch}";
            else
                ret += $"[\\{(int)ch}]";
        }

        return ret;
    }

    /// <summary>
    /// Used in place of a null entry. Because lastTimeStamp is DateTime.MinValue, its Duration
    /// spans from year 1 to now, but durations are switched off.
    /// </summary>
    public static ILogData EmptyLog() => new BaseLogData(string.Empty, LogLevel.Informative, DateTime.MinValue, false, false, false, 0, false, string.Empty, string.Empty, 0);

    /// <summary>
    /// Splitting an empty message still yields one empty line, so MessageLines is never empty.
    /// Duration is measured from lastTimeStamp, the previous entry's time.
    /// </summary>
    public BaseLogData(string message, LogLevel level, DateTime lastTimeStamp, bool includeTimeStamp, bool includeDuration, bool includeProcessId, int spacesBeforeMessages, bool includeLogOriginDetails, string? origin, string? filePath, int lineNumber)
    {
        MessageLines = message.Split(CharacterSetsString.Linefeeds, StringSplitOptions.None).Select(s => FixSpecialChars(s)).ToList();
        Level = level;
        Duration = TimeStamp - lastTimeStamp;
        IncludeTimeStamp = includeTimeStamp;
        IncludeDuration = includeDuration;
        IncludeProcessId = includeProcessId;
        SpacesBeforeMessages = spacesBeforeMessages;
        IncludeLogOriginDetails = includeLogOriginDetails;
        Origin = origin;
        FilePath = filePath;
        LineNumber = lineNumber;
    }
    /// <summary>
    /// Restores an entry with its original time and duration instead of deriving them from the
    /// clock.
    /// </summary>
    public BaseLogData(string message, LogLevel level, DateTime timeStamp, TimeSpan duration, bool includeTimeStamp, bool includeDuration, bool includeProcessId, int spacesBeforeMessages, bool includeLogOriginDetails, string? origin, string? filePath, int lineNumber)
    {
        TimeStamp = timeStamp;
        MessageLines = message.Split(CharacterSetsString.Linefeeds, StringSplitOptions.None).Select(s => FixSpecialChars(s)).ToList();
        Level = level;
        Duration = duration;
        IncludeTimeStamp = includeTimeStamp;
        IncludeDuration = includeDuration;
        IncludeProcessId = includeProcessId;
        SpacesBeforeMessages = spacesBeforeMessages;
        IncludeLogOriginDetails = includeLogOriginDetails;
        Origin = origin;
        FilePath = filePath;
        LineNumber = lineNumber;
    }
    public override string ToString() => ToLogString();
    /// <summary>
    /// Each optional field ends with its own space, and insertBeforeMsg is placed after them,
    /// directly before the indent.
    /// </summary>
    public string ToLogString(string? insertBeforeMsg = null)
    {

        var sb = new System.Text.StringBuilder();
        if (IncludeProcessId)
            sb.Append($"[{System.Diagnostics.Process.GetCurrentProcess().Id, 6}] ");
        if (IncludeTimeStamp)
            sb.Append($"{TimeStampStr} ");
        if (IncludeDuration)
            sb.Append($"{DurationStr} ");

        if (insertBeforeMsg != null)
            sb.Append(insertBeforeMsg);

        // The default of 1 adds no spaces; a value of 4 adds three.
        if (SpacesBeforeMessages > 1)
            sb.Append(new string(' ', SpacesBeforeMessages - 1));

        if (MessageLines.Count == 1)
            sb.Append(MessageLines[0]);
        else
        {
            // idx is the width of everything before the text, so with a 20-character prefix each
            // later line starts with 20 spaces and lines up under the first.
            var idx = sb.Length;
            var isFirst = true;
            foreach (var msg in MessageLines)
            {
                if (isFirst)
                    isFirst = false;
                else
                    sb.Append(Environment.NewLine + new string(' ', idx));
                sb.Append(msg);
            }

            // With several lines, the origin details go on their own line, one column left of the
            // text, since the leading space added below makes up the difference; with nothing
            // before the text they start at column 0.
            if (IncludeLogOriginDetails)
                sb.Append(Environment.NewLine + new string(' ', Math.Max(idx - 1, 0)));
        }

        if (IncludeLogOriginDetails)
            sb.Append($" [{DebugStr}]");

        return sb.ToString();
    }
}

#endregion
