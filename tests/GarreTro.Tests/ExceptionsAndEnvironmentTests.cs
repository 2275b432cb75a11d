/*
 * Tests exception dumps, the environment folder log, console setup with no console attached, and
 * the single-instance mutex. The dump test throws a nested exception, writes it to a temp file
 * through several DumpType values and checks the report and the file layout. The EnvPaths test
 * sends the folder list to a fresh logger factory and counts its history entries.
 */
using GarreTro;
using static GarreTro.ExceptionToolsStr;

namespace GarreTro.Tests;

/// <summary>
/// Tests in the Logger collection never run in parallel with each other, which matters because they
/// replace the static Logger.Factory.
/// </summary>
[Collection("Logger")]
public class ExceptionsAndEnvironmentTests
{
    /// <summary>
    /// Throws and catches the exception so it carries a stack trace, and gives it an inner
    /// exception for the report to list.
    /// </summary>
    private static Exception Thrown()
    {
        try
        {
            throw new InvalidOperationException("outer", new ArgumentException("inner"));
        }
        catch (Exception e)
        {
            return e;
        }
    }

    [Fact]
    public void DumpStrAppendsEachReportToTheFileForTheFileTypes()
    {
        string path = Path.Combine(Directory.CreateTempSubdirectory("garretro-dump").FullName, "exceptions.txt");
        Exception e = Thrown();

        // The true argument appears in the report as "Terminating: True".
        string report = DumpStr(e, true, DumpType.File, path);
        DumpStr(new UnhandledExceptionEventArgs(e, false), DumpType.Exception, path);
        DumpStr(e, false, DumpType.MsgBoxException, path);

        string text = File.ReadAllText(path);
        Assert.StartsWith($"Terminating: True{Environment.NewLine}outer{Environment.NewLine}", report);
        Assert.Contains($"----------------------{Environment.NewLine}inner{Environment.NewLine}", report);
        // Two reports, each after two separator lines, a time stamp and a dash line; MsgBoxException only shows a box.
        Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(text, @"=+\n=+\n.+\n-+\nTerminating: ").Count);
        Assert.StartsWith(new string('=', 142), text);
        Assert.Contains(report, text);
        Assert.True(text.IndexOf("Terminating: True") < text.IndexOf("Terminating: False"));
        // An ExceptionObject that is not an Exception makes DumpStr return null.
        Assert.Null(DumpStr(new UnhandledExceptionEventArgs("not an exception", false), DumpType.File, path));
    }

    [Fact]
    public void EnvPathsTestLogsEveryFolderThroughLogger()
    {
        var factory = new BaseLogFactory();
        // With timestamps off, each logged line starts with the folder label, which the exact
        // string comparisons below rely on.
        factory.Initialize(includeTimestamp: false);
        Logger.Factory = factory;

        // Test logs through the static Logger, so Factory has to be replaced first for its lines
        // to land in this history.
        EnvPaths.Test();

        var history = Logger.LogHistory!;
        Assert.Equal(52, history.Count);
        Assert.Equal(44, history.Count(l => l.Level == LogLevel.Success));
        Assert.Contains(history, l => l.ToLogString() == "UserFolder:            " + EnvPaths.UserFolder);
        Assert.Equal("CDBurning:             " + EnvPaths.CDBurning, history[^1].ToLogString());
    }

    [Fact]
    public void SetupConsoleLeavesAProcessWithoutAConsoleWindowAlone()
    {
        // The test process has no console window, so SetupConsole has to return without throwing.
        Assert.False(ConsoleTools.IsConsolePresent);
        ConsoleTools.SetupConsole(200, 1000, 200, 60);
    }

    [Fact]
    public void OnlyTheFirstHolderOfTheMutexIsTheFirstInstanceUntilItIsDisposed()
    {
        // A new GUID gives a mutex name that no other run or process holds.
        string name = "GarreTro.Tests." + Guid.NewGuid().ToString("N");

        using (var first = new SingleInstanceProcess(name, true))
        using (var second = new SingleInstanceProcess(name, true))
        {
            Assert.True(first.IsFirstInstance);
            Assert.False(second.IsFirstInstance);
        }

        // The first two holders were disposed at the end of the using block, which freed the name
        // for this one.
        using var third = new SingleInstanceProcess(name, true);
        Assert.True(third.IsFirstInstance);
    }
}
