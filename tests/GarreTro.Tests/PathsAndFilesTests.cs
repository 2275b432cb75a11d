/*
 * Runs FileTools copy, move, remove and delete operations against a temp folder, and also covers
 * FileCopier, PELRAVELDirectory, PathTools and PathSearch. FileTools keeps static counters and a
 * static log event, so the constructor and Dispose both call Reset, and the log handler is removed
 * in a finally block. MakeFile builds a file with its parent folders, and Names returns the sorted
 * entry names of a folder that the assertions compare against.
 */
using System.Text.RegularExpressions;
using GarreTro;

namespace GarreTro.Tests;

/// <summary>
/// FileTools splits its own paths at '\' only, so these tests give it Linux folders with a '\'
/// before the last component, as a Windows caller would write them.
/// </summary>
public class PathsAndFilesTests : IDisposable
{
    private readonly string m_dir = Directory.CreateTempSubdirectory("garretro-files").FullName;

    /// <summary>
    /// Clears the static TotalCount and CompletedCount so that counts from an earlier test do not
    /// carry over.
    /// </summary>
    public PathsAndFilesTests() => FileTools.Reset();

    public void Dispose()
    {
        FileTools.Reset();
        Directory.Delete(m_dir, true);
    }

    private string MakeFile(string relativePath, string text = "x")
    {
        string path = Path.Combine(m_dir, relativePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, text);
        return path;
    }

    /// <summary>
    /// The names are sorted, so the assertions do not depend on the order the file system lists
    /// them in.
    /// </summary>
    private static string[] Names(string dir) => Directory.GetFileSystemEntries(dir).Select(p => Path.GetFileName(p)!).Order().ToArray();

    [Fact]
    public void CopyItemWithAWildcardCopiesTheMatchingFilesIntoAFolderAndCountsThem()
    {
        string src = Path.GetDirectoryName(MakeFile("src/a.txt"))!;
        MakeFile("src/b.txt");
        MakeFile("src/c.log");
        MakeFile("src/sub/d.txt");
        string dst = Directory.CreateDirectory(Path.Combine(m_dir, "dst")).FullName;

        // Only a.txt and b.txt at the top of src match; c.log fails the pattern and sub/d.txt is
        // not searched.
        FileTools.CopyItem(src + "\\*.txt", dst);

        Assert.Equal(["a.txt", "b.txt"], Names(dst));
        Assert.Equal((2, 2), (FileTools.TotalCount, FileTools.CompletedCount));

        // The move takes c.log out of src and leaves a.txt, b.txt and sub there.
        FileTools.MoveItem(src + "\\*.log", dst, false);
        Assert.Equal(["a.txt", "b.txt", "c.log"], Names(dst));
        Assert.Equal(["a.txt", "b.txt", "sub"], Names(src));

        // Without Recurse the subfolder is not copied, so moving the folder keeps it at the source.
        string moved = Directory.CreateDirectory(Path.Combine(m_dir, "moved")).FullName;
        FileTools.MoveItem(src + "\\", moved, false);
        Assert.Equal(["a.txt", "b.txt"], Names(moved));
        Assert.Equal(["sub"], Names(src));
        Assert.Equal(["d.txt"], Names(Path.Combine(src, "sub")));

        // A bare pattern with no folder looks in the current folder.
        FileTools.CopyItem("garretro-none-*.x", dst);
        FileTools.RemoveItem("garretro-none-*.x", false);
    }

    [Fact]
    public void CopyItemNewCopiesOnlySourcesNewerThanTheirTargets()
    {
        string src = Path.GetDirectoryName(MakeFile("src/a.txt", "new a"))!;
        MakeFile("src/b.txt", "new b");
        string dst = Path.GetDirectoryName(MakeFile("dst/a.txt", "old a"))!;
        MakeFile("dst/b.txt", "old b");
        // The target a.txt is a day older than its source and b.txt a day newer, so only a.txt is
        // copied: 2 found, 1 completed.
        File.SetLastWriteTime(Path.Combine(dst, "a.txt"), DateTime.Now.AddDays(-1));
        File.SetLastWriteTime(Path.Combine(dst, "b.txt"), DateTime.Now.AddDays(1));

        FileTools.CopyItemNew(src + "\\*.txt", dst, force: true);

        Assert.Equal("new a", File.ReadAllText(Path.Combine(dst, "a.txt")));
        Assert.Equal("old b", File.ReadAllText(Path.Combine(dst, "b.txt")));
        Assert.Equal((2, 1), (FileTools.TotalCount, FileTools.CompletedCount));

        // The same rule applies to a single file named as the target: b.txt is newer there, so it
        // is kept.
        FileTools.CopyItemNew(Path.Combine(src, "b.txt"), Path.Combine(dst, "b.txt"), force: true);
        Assert.Equal("old b", File.ReadAllText(Path.Combine(dst, "b.txt")));
    }

    [Fact]
    public void AMissingSourceThrowsOrIsSkippedAndAFailedCopyIsLogged()
    {
        string missing = Path.Combine(m_dir, "missing");
        string existing = MakeFile("a.txt", "a");
        string target = MakeFile("b.txt", "b");
        var log = new List<(FileToolsMsgType Type, string Msg)>();
        FileToolsLog logger = (type, msg) => log.Add((type, msg));

        // CopyItem throws for a source that does not exist, while CopyItemIf skips it.
        Assert.Throws<DirectoryNotFoundException>(() => FileTools.CopyItem(missing, m_dir));
        FileTools.CopyItemIf(missing, m_dir);

        FileTools.OnFileToolsLogEvent += logger;
        try
        {
            // Without force, copying onto an existing file fails; the failure is reported once
            // through the log event as an Error and the target keeps "b".
            FileTools.CopyItem(existing, target);
        }
        finally
        {
            FileTools.OnFileToolsLogEvent -= logger;
        }

        Assert.Equal("b", File.ReadAllText(target));
        Assert.Equal(FileToolsMsgType.Error, Assert.Single(log).Type);
        Assert.StartsWith("Failed to copy " + existing, log[0].Msg);
    }

    [Fact]
    public void ForcedCopyOverwritesAndKeepsTheSourcesReadOnlyState()
    {
        string src = MakeFile("a.txt", "new");
        string dst = MakeFile("b.txt", "old");
        // The source is read-only; the forced copy still overwrites the target, and the target
        // ends up read-only like the source.
        FileTools.SetReadOnly(src, true);

        FileTools.CopyItem(src, dst, force: true);

        Assert.Equal("new", File.ReadAllText(dst));
        Assert.True(FileTools.IsReadOnly(src));
        Assert.True(FileTools.IsReadOnly(dst));
    }

    [Fact]
    public void RemoveItemDeletesAllButTheExcludedFiles()
    {
        string keep = MakeFile("rm/keep.txt");
        MakeFile("rm/a.txt");
        MakeFile("rm/sub/b.txt");
        string dir = Path.Combine(m_dir, "rm");

        // Everything in the folder goes, sub and its b.txt included, except the path passed as the
        // exclusion.
        FileTools.RemoveItem(dir, false, keep);
        Assert.Equal(["keep.txt"], Names(dir));

        MakeFile("rm/sub/c.log");
        // The wildcard removes only .txt files at the top level, so sub and its c.log stay.
        FileTools.RemoveItem(dir + "\\*.txt", false);
        Assert.Equal(["sub"], Names(dir));
    }

    [Fact]
    public void DeleteDirectoryTreeKeepsExcludedAndReadOnlyEntriesUnlessForced()
    {
        MakeFile("tree/a/x.txt");
        MakeFile("tree/keep/y.txt");
        FileTools.SetReadOnly(MakeFile("tree/ro/z.txt"), true);
        string tree = Path.Combine(m_dir, "tree");

        // The keep folder matches the exclusion and stays; ro stays because its file is read-only
        // and force is off.
        FileTools.DeleteDirectoryTree(tree, excludes: new Regex("keep"));
        Assert.Equal(["keep", "ro"], Names(tree));

        FileTools.DeleteDirectoryTree(tree, force: true);
        Assert.False(Directory.Exists(tree));
    }

    [Fact]
    public async Task CopyFilesReportsProgressUpToTheMaximumAndSkipsMissingSources()
    {
        string a = MakeFile("cp/a.bin", new string('a', 30000));
        string b = MakeFile("cp/b.bin", new string('b', 10000));
        string outDir = Path.Combine(m_dir, "out");
        var progress = new List<double>();

        // The missing source is skipped without an exception, and the folder for sub/b.bin is
        // created.
        await FileCopier.CopyFiles(new Dictionary<string, string>
        {
            [a] = Path.Combine(outDir, "a.bin"),
            [Path.Combine(m_dir, "missing.bin")] = Path.Combine(outDir, "missing.bin"),
            [b] = Path.Combine(outDir, "sub", "b.bin"),
        }, progress.Add);

        // The reported progress never goes down, and the last value reported equals
        // ProgressMaxSize.
        Assert.Equal(progress.Order(), progress);
        Assert.Contains(7500, progress);
        Assert.Equal(FileCopier.ProgressMaxSize, progress[^1]);
        Assert.Equal(File.ReadAllText(b), File.ReadAllText(Path.Combine(outDir, "sub", "b.bin")));
        Assert.False(File.Exists(Path.Combine(outDir, "missing.bin")));
    }

    [Fact]
    public void ForceDeleteRemovesReadOnlyFilesInNestedFolders()
    {
        FileTools.SetReadOnly(MakeFile("fd/a/b.txt"), true);
        string dir = Path.Combine(m_dir, "fd");

        // ForceDelete returns true, and the nested read-only file does not keep the folder in
        // place.
        Assert.True(PELRAVELDirectory.ForceDelete(dir));
        Assert.False(Directory.Exists(dir));
    }

    [Fact]
    public void PathJoinsKeepOneSeparatorAndResolveDotSegments()
    {
        // Join keeps one '\' between the parts and resolves "..": C:\a\b\ plus ..\c gives C:\a\c.
        Assert.Equal(@"C:\a\c", PathTools.Join(@"C:\a\b\", @"..\c"));
        Assert.Equal(@"C:\a", PathTools.Join(@"C:\a\b", ".."));
        Assert.Equal(@"C:\a\b\c", @"C:\a".JoinToPath("b", @"\c"));
        // JoinNX does the same for '/' paths and drops "." segments.
        Assert.Equal("/a/b/c/d", PathTools.JoinNX("/a/b/", "./c", "/d"));
    }

    [Fact]
    public void QuotingSafeNamesAndSlashes()
    {
        // Only a path that contains a space gets quoted, and a path already in quotes stays the
        // same.
        Assert.Equal("\"C:\\My Dir\\a.txt\"", PathTools.QuotedPath(@"C:\My Dir\a.txt"));
        Assert.Equal("\"C:\\My Dir\"", "\"C:\\My Dir\"".AsQuotedPath());
        Assert.Equal(@"C:\x", PathTools.QuotedPath(@"C:\x"));
        // Leading digits, spaces and '-' are dropped, so "3d model-v2" becomes dmodelv2; "123"
        // leaves nothing and gives null, while an empty string gives "_".
        Assert.Equal("dmodelv2", PathTools.MakeSafeName("3d model-v2"));
        Assert.Equal("ab1c", PathTools.MakeSafeName("ab1-c"));
        Assert.Equal("_", "".AsSafeName());
        Assert.Null(PathTools.MakeSafeName("123"));
        Assert.Equal(@"\a\", "a".AddLeadAndTrailSlash());
        Assert.Equal("a", @"\a\".RemoveLeadAndTrailSlash());
        // A '\' is added even after a trailing '/'.
        Assert.Equal(@"a/\", "a/".AddTrailingSlash());
    }

    [Fact]
    public void FindFullPathExpandsVariablesAndAddSDKPathsStopsAtValidFolders()
    {
        string tool = MakeFile("bin/tool.sh");
        Environment.SetEnvironmentVariable("GARRETRO_TEST_BIN", Path.GetDirectoryName(tool));
        // %NAME% is replaced with the variable's value before the file is looked up.
        Assert.Equal(tool, PathSearch.FindFullPath("%GARRETRO_TEST_BIN%/tool.sh"));
        Assert.Null(PathSearch.FindFullPath("no/such/tool.sh"));

        MakeFile("sdk/v1/marker");
        MakeFile("sdk/other/v2/marker");
        Directory.CreateDirectory(Path.Combine(m_dir, "sdk", "empty"));
        string sdk = Path.Combine(m_dir, "sdk");
        bool HasMarker(string dir) => File.Exists(Path.Combine(dir, "marker"));
        var found = new List<string>();

        // With a depth of 2, the search reaches sdk/other/v2 and sdk/v1, and sdk/empty fails the
        // check.
        PathSearch.AddSDKPaths(sdk, null, HasMarker, found, 2);
        Assert.Equal([Path.Combine(sdk, "other", "v2"), Path.Combine(sdk, "v1")], found.Order());

        found.Clear();
        // With the "v*" name pattern and the default depth, only sdk/v1 is found.
        PathSearch.AddSDKPaths(sdk, "v*", HasMarker, found);
        Assert.Equal([Path.Combine(sdk, "v1")], found);
    }
}
