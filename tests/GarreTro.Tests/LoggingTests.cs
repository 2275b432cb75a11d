/*
 * Drives the logging stack, the static Logger, BaseLogFactory, FileLogger and HistoryLogger, and
 * reads back what reaches files or histories. Most tests set a new Logger.Factory, add loggers and
 * then flush before reading a file, because file output is written by a background task. The class
 * belongs to the Logger collection, so the static factory never changes in the middle of another
 * test, and each test instance removes its own temp folder.
 */
using GarreTro;

namespace GarreTro.Tests;

[Collection("Logger")]
public class LoggingTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new class instance for every test and calls Dispose after it, so each test
    /// gets its own folder.
    /// </summary>
    private readonly DirectoryInfo m_dir = Directory.CreateTempSubdirectory("garretro-log");

    public void Dispose() => m_dir.Delete(true);

    [Fact]
    public void LoggerWritesFilteredFormattedLinesAndReplaysTheHistoryToALateLogger()
    {
        // A factory that is not initialized puts a timestamp on each line, which the pattern on
        // lines[0] expects.
        Logger.Factory = new BaseLogFactory();
        string firstPath = Path.Combine(m_dir.FullName, "first.log");
        string latePath = Path.Combine(m_dir.FullName, "sub", "late.log");
        Logger.Factory.AddLogger(new FileLogger(firstPath, newLine: "\n"));

        Logger.Log("started");
        // Verbose is below the default level, so this line reaches neither the file nor the
        // history.
        Logger.Log("hidden detail", LogLevel.Verbose);
        // A message with two lines is written as two file lines, the second indented with spaces
        // up to the column where the text starts.
        Logger.Log("line one\nline two");
        Logger.LogSuccess("finished");
        // This logger is added after four messages were sent, and it receives the kept history, so
        // its file ends up matching the first one.
        Logger.Factory.AddLogger(new FileLogger(latePath, newLine: "\n"));
        Logger.Flush();

        string[] lines = File.ReadAllLines(firstPath);
        Assert.Equal(4, lines.Length);
        Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d started$", lines[0]);
        Assert.EndsWith(" line one", lines[1]);
        Assert.Equal(new string(' ', lines[1].IndexOf("line one")) + "line two", lines[2]);
        Assert.EndsWith(" finished", lines[3]);
        Assert.Equal(lines, File.ReadAllLines(latePath));
        // Three entries: the Verbose message is not kept, and the two-line message counts as one
        // entry.
        Assert.Equal(3, Logger.LogHistory!.Count);
    }

    [Fact]
    public void DefaultFileLoggerWritesEveryLineInOrderAcrossFlushes()
    {
        var factory = new BaseLogFactory();
        factory.Initialize(includeTimestamp: false);
        Logger.Factory = factory;
        string path = Path.Combine(m_dir.FullName, "batches.log");
        Logger.Factory.AddLogger(new FileLogger(path, newLine: "\n"));

        for (int batch = 0; batch < 5; batch++)
        {
            for (int line = 0; line < 40; line++)
                Logger.Log($"line {batch * 40 + line}");
            Logger.Flush();
            Assert.Equal(Enumerable.Range(0, (batch + 1) * 40).Select(n => $"line {n}"), File.ReadAllLines(path));
        }
    }

    [Fact]
    public void FileLoggerKeepsItsLineLimitWhileLoggingAndWritesWhatIsQueuedWhenItsTaskEnds()
    {
        string path = Path.Combine(m_dir.FullName, "limited.log");
        // With a limit of 3, logging five lines leaves only the last three in the file.
        var limited = new FileLogger(path, newLine: "\n", limitLineCount: 3);
        for (int line = 0; line < 5; line++)
            limited.Log(Line($"line {line}"));
        limited.Flush();
        Assert.Equal(["line 2", "line 3", "line 4"], File.ReadAllLines(path));

        // An entry that fails to format ends the background task; the entries queued behind it
        // are still written.
        string endedPath = Path.Combine(m_dir.FullName, "ended.log");
        var ended = new FileLogger(endedPath, newLine: "\n");
        ended.Log(new FailingLogData());
        ended.Log(Line("after"));
        var waited = System.Diagnostics.Stopwatch.StartNew();
        // There is no flush here, so the test polls every 20 ms, for up to ten seconds, until the
        // later entry shows up.
        while (!File.ReadAllText(endedPath).Contains("after") && waited.Elapsed < TimeSpan.FromSeconds(10))
            Thread.Sleep(20);
        // The entry that failed to format wrote nothing, so "after" is the only line.
        Assert.Equal(["after"], File.ReadAllLines(endedPath));
    }

    /// <summary>
    /// With time, duration, process id and origin all turned off, ToLogString returns the bare text
    /// and no leading space.
    /// </summary>
    private static ILogData Line(string text) => new BaseLogData(text, LogLevel.Informative, DateTime.Now, TimeSpan.Zero,
        includeTimeStamp: false, includeDuration: false, includeProcessId: false, spacesBeforeMessages: 1,
        includeLogOriginDetails: false, origin: null, filePath: null, lineNumber: 0);

    /// <summary>
    /// Takes 200 ms and then throws while being formatted, so the entry logged after it is queued
    /// before the failure happens.
    /// </summary>
    private sealed class FailingLogData : ILogData
    {
        public LogLevel Level => LogLevel.Informative;
        public string ToLogString(string? insertBeforeMsg = null) => ToString();
        public override string ToString()
        {
            Thread.Sleep(200);
            throw new InvalidOperationException("cannot format");
        }
    }

    [Fact]
    public void CollectAllLoggersGetEveryLevelAndTheOthersOnlyThoseAtTheFilter()
    {
        var factory = new BaseLogFactory();
        // Loggers filtered at Warning also receive Success entries, as the second assertion shows.
        factory.Initialize(loggingLevel: LogOutputLevel.Warning, includeTimestamp: false);
        // CollectAllMessages makes this logger ignore the factory's level filter.
        var all = new HistoryLogger(10) { CollectAllMessages = true };
        var filtered = new HistoryLogger(10);
        factory.AddLogger(all);
        factory.AddLogger(filtered);

        factory.Log("debug", LogLevel.Debug);
        factory.Log("informative");
        factory.Log("warning", LogLevel.Warning);
        factory.Log("error", LogLevel.Error);
        factory.Log("success", LogLevel.Success);

        Assert.Equal(["debug", "informative", "warning", "error", "success"], all.LogHistory!.Select(l => l.ToLogString()));
        Assert.Equal(["warning", "error", "success"], filtered.LogHistory!.Select(l => l.ToLogString()));
    }

    [Fact]
    public void HistoryKeepsOnlyTheNewestEntriesForALateLogger()
    {
        // Only the two newest entries are kept, so a is dropped before the late logger is added.
        var factory = new BaseLogFactory(maxHistoryEntries: 2);
        factory.Initialize(includeTimestamp: false);
        factory.Log("a");
        factory.Log("b");
        factory.Log("c");

        var late = new HistoryLogger(10);
        factory.AddLogger(late);

        Assert.Equal(["b", "c"], late.LogHistory!.Select(l => l.ToLogString()));
    }

    [Fact]
    public void EntriesEscapeControlCharactersAndPlaceOriginDetails()
    {
        var factory = new BaseLogFactory();
        var sink = new HistoryLogger(10);
        factory.AddLogger(sink);

        // A tab is written as [\9], its character code in decimal.
        factory.Log("a\tb", skipTimes: true);
        // Profile appends the origin as file name -> method -> line number.
        factory.Profile("x", skipTimes: true);
        factory.Profile("one\ntwo");
        factory.Profile("first\nsecond", skipTimes: true);

        var entries = sink.LogHistory!.Select(l => l.ToLogString()).ToList();
        const string origin = @"\[LoggingTests\.cs -> EntriesEscapeControlCharactersAndPlaceOriginDetails\(\) -> Line \d+\]";
        Assert.Equal("a[\\9]b", entries[0]);
        Assert.Matches($"^x {origin}$", entries[1]);
        // Later lines and the origin line up under the first line's text, after the time stamp.
        string[] lines = entries[2].Split(Environment.NewLine);
        Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d one$", lines[0]);
        // 20 spaces, the width of the "yyyy-MM-dd HH:mm:ss" stamp (19 characters) plus its one
        // separating space.
        Assert.Equal(new string(' ', 20) + "two", lines[1]);
        Assert.Matches($"^ {{20}}{origin}$", lines[2]);
        // With nothing before the text, the origin line starts at column 0.
        Assert.Matches($"^first\r?\nsecond\r?\n {origin}$", entries[3]);
    }

    [Fact]
    public void DurationIsPaddedWithMillisecondsAndBlankUnderASecond()
    {
        ILogData Entry(TimeSpan duration) => new BaseLogData("x", LogLevel.Informative, DateTime.Now, duration,
            includeTimeStamp: false, includeDuration: true, includeProcessId: false, spacesBeforeMessages: 1,
            includeLogOriginDetails: false, origin: null, filePath: null, lineNumber: 0);

        // 75.5 seconds is written as 0:01:15.500, with the hours padded to three characters,
        // inside parentheses.
        Assert.Equal("(  0:01:15.500) x", Entry(TimeSpan.FromSeconds(75.5)).ToLogString());
        // Under a second, the duration becomes 14 spaces.
        Assert.Equal(new string(' ', 14) + "x", Entry(TimeSpan.FromMilliseconds(400)).ToLogString());
    }
}
