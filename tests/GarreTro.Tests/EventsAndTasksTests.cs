/*
 * Exercises FSWatcher, TaskRunner, the notification queues, EventTools.FireEvent, the list
 * extensions, ScopedFlag and Terminating, each through a single fact. The watcher test writes real
 * files in a temp folder and reads the raised events from a blocking collection with a time limit,
 * so a missing event fails the test instead of hanging it. The TaskRunner test checks that every
 * action finishes before the completion runs, in both threading modes, and that a throwing action
 * keeps the completion from running. The remaining facts call each tool once and compare the
 * result.
 */
using System.Collections.ObjectModel;
using GarreTro;

namespace GarreTro.Tests;

public class EventsAndTasksTests
{
    [Fact]
    public void FSWatcherRaisesChangesAndRenamesButNotExcludedPaths()
    {
        // Each run gets its own temp folder, and the finally block deletes it together with
        // everything the test wrote there.
        DirectoryInfo dir = Directory.CreateTempSubdirectory("garretro-watch");
        using var watcher = new FSWatcher();
        var events = new System.Collections.Concurrent.BlockingCollection<FSEventArgs>();
        watcher.OnFSWatcherChangeEvent += (sender, e) => events.Add(e);
        // skipped.txt is written before seen.txt, so if this exclusion failed, the first event
        // taken would be for skipped.txt and the name check below would fail.
        watcher.Exclusions.Add("skipped");

        try
        {
            // A folder that does not exist makes Initialize return false, and the watcher is then
            // initialized again on the real folder.
            Assert.False(watcher.Initialize(Path.Combine(dir.FullName, "missing"), null, false));
            Assert.True(watcher.Initialize(dir.FullName, null, true));
            File.WriteAllText(Path.Combine(dir.FullName, "skipped.txt"), "x");
            File.WriteAllText(Path.Combine(dir.FullName, "seen.txt"), "x");

            Assert.True(events.TryTake(out FSEventArgs? created, TimeSpan.FromSeconds(10)));
            // The check passes for a file written as seen.txt, so the comparison does not depend
            // on case.
            Assert.True(created!.IsEqualTo("SEEN.TXT"));

            File.Move(Path.Combine(dir.FullName, "seen.txt"), Path.Combine(dir.FullName, "moved.txt"));
            FSEventArgs? renamed = null;
            // Created or changed events for seen.txt can still be queued ahead of the rename, so
            // the loop skips them until it finds a Renamed event or ten seconds pass with no
            // event.
            while (renamed == null && events.TryTake(out FSEventArgs? e, TimeSpan.FromSeconds(10)))
                if (e.ChangeType == WatcherChangeTypes.Renamed) renamed = e;

            Assert.NotNull(renamed);
            // The test expects the rename event's text to begin with the new name and end with the
            // old one.
            Assert.True(renamed!.StartsWith("moved") && renamed.EndsWith("seen.txt"));
        }
        finally
        {
            watcher.Stop();
            dir.Delete(true);
        }
    }

    [Fact]
    public void TaskRunnerRunsEveryActionThenTheCompletionInBothModes()
    {
        var parallel = new TaskRunner();
        int count = 0;
        for (int i = 0; i < 8; i++)
            parallel.Add(() => Interlocked.Increment(ref count));
        // Written from an action and read only after the completion has run, so its value reflects
        // the thread that ran that action.
        ThreadPriority actionPriority = ThreadPriority.Normal;
        parallel.Add(() => actionPriority = Thread.CurrentThread.Priority);
        var done = new TaskCompletionSource<(int, ThreadPriority)>();

        // The completion reads the counter, so getting 8 here shows that all eight increments
        // finished before the completion started.
        parallel.CompleteWith(() => done.SetResult((Volatile.Read(ref count), Thread.CurrentThread.Priority)), ThreadPriority.BelowNormal);

        Assert.True(done.Task.Wait(TimeSpan.FromSeconds(10)));
        // The actions and the completion run at the priority passed.
        Assert.Equal((8, ThreadPriority.BelowNormal), done.Task.Result);
        Assert.Equal(ThreadPriority.BelowNormal, actionPriority);
        // Duration has the form hours:mm:ss.fff, for example 0:00:00.012.
        Assert.Matches(@"^\d+:\d\d:\d\d\.\d{3}$", parallel.Duration);

        // The order is asserted right after CompleteWith returns, with no wait, so in this mode
        // the actions and the completion run on the calling thread before it returns.
        var sequential = new TaskRunner(multiThreaded: false);
        var order = new List<string>();
        sequential.Add(() => order.Add("first"));
        sequential.Add(() => order.Add("second"));
        sequential.CompleteWith(() => order.Add("done"));

        Assert.Equal(["first", "second", "done"], order);
        Assert.NotEmpty(sequential.Duration);

        // A failed action keeps the completion from running, in parallel mode as in sequential.
        var failing = new TaskRunner();
        failing.Add(() => throw new InvalidOperationException("failed"));
        var completed = new TaskCompletionSource();
        failing.CompleteWith(() => completed.SetResult());
        // The completion never sets the task, so the one-second wait returns false.
        Assert.False(completed.Task.Wait(TimeSpan.FromSeconds(1)));
    }

    [Fact]
    public void NotificationQueuesCallPriorityListenersFirstAndOnlyOnChange()
    {
        var calls = new List<string>();
        var queue = new NotificationQueue<int>();
        Action<int> normal = v => calls.Add($"normal {v}");
        queue.Register(normal);
        // Registering the same delegate twice still gives a single "normal 1" call below.
        queue.Register(normal);
        queue.RegisterPriority(v => calls.Add($"priority {v}"));

        queue.Value = 1;
        // Setting the value it already holds raises no second notification.
        queue.Value = 1;

        // The priority listener was registered last but is called first.
        Assert.Equal(["priority 1", "normal 1"], calls);

        var plain = new NotificationQueue();
        plain.Register(() => calls.Add("plain"));
        plain.Notify();
        Assert.Equal("plain", calls[^1]);

        var ptr = new NotificationQueuePtr<List<int>>();
        ptr.Register(v => calls.Add("reset"));
        ptr.Reset();
        Assert.Equal("reset", calls[^1]);
    }

    /// <summary>
    /// Declares no event, only a protected On method, which outside code can reach only through
    /// reflection.
    /// </summary>
    private class Thrower
    {
        public EventArgs? Received { get; private set; }
        protected void OnDone(EventArgs e) => Received = e;
    }

    [Fact]
    public void FireEventCallsTheNonPublicOnMethod()
    {
        var thrower = new Thrower();

        // FireEvent puts "On" in front of the event name, so "Done" reaches OnDone.
        EventTools.FireEvent(thrower, "Done", EventArgs.Empty);

        Assert.Same(EventArgs.Empty, thrower.Received);
        // No OnMissing method exists, so FireEvent throws ArgumentException.
        Assert.Throws<ArgumentException>(() => EventTools.FireEvent(thrower, "Missing", EventArgs.Empty));
    }

    [Fact]
    public void ListExtensionsKeepOrderAndRemoveMatches()
    {
        var sorted = new List<int> { 1, 5, 9 };
        // The inserts land in the middle, before the first element and after the last, and
        // ascending order is kept each time.
        sorted.AddSorted(7);
        sorted.AddSorted(0);
        sorted.AddSorted(10);
        Assert.Equal([0, 1, 5, 7, 9, 10], sorted);

        var observable = new ObservableCollection<string> { "c", "c", "a", "b" };
        // The sort runs in a task with a time limit, so a sort that never returns fails the test
        // instead of stalling it.
        Assert.True(Task.Run(() => observable.Sort()).Wait(TimeSpan.FromSeconds(10)));
        Assert.Equal(["a", "b", "c", "c"], observable);

        var paths = new List<string> { @"a\b\Logo128.png", @"a\Logo.png", "Logo2.png", null!, "" };
        paths.RemoveNullAndEmpties();
        // Only the name after the last '\' is tested, and the match ignores case: Logo128.png and
        // Logo2.png match, while Logo.png has no digits and stays.
        paths.RemoveMatches(@"^[a-z]+[0-9]+\.png$", lastPathComponent: true);
        Assert.Equal([@"a\Logo.png"], paths);

        var names = new List<string> { "x.tmp", "y.TXT", "z" };
        // With ignoreCase, ".txt" also removes y.TXT.
        names.RemoveEndsWith(".txt", ignoreCase: true);
        Assert.Equal("x.tmp,z", names.CombineComma());
        // After the removal the list is x.tmp, z, so z is at index 1.
        Assert.Equal(1, names.IndexOf(n => n == "z"));
        Assert.True(new PelravelList<string>().IsEmpty());
    }

    [Fact]
    public void ScopedFlagAndTerminatingHoldTheirState()
    {
        bool flag = false;
        // Constructing the ScopedFlag sets the referenced bool to true, and the object itself
        // converts to true.
        var scoped = new ScopedFlag(ref flag);

        Assert.True(flag);
        Assert.True(scoped);

        // Terminating keeps static state, and the test leaves it set.
        Terminating.Set();
        Assert.True(Terminating.State);
    }
}
