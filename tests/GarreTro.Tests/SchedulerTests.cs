/*
 * Checks Scheduler schedules: firing through the started timer and through FireNow, the next
 * trigger time for each calendar rule, repeat windows, and retries. Most tests skip Start and
 * instead call Fire and Match through ISchedulerFire with chosen times, then read NextTrigger, so
 * the results do not depend on the clock. RetryingScheduler implements ISchEvent and asks for a
 * retry on every trigger, which lets the retry test count the triggers.
 */
using GarreTro;

namespace GarreTro.Tests;

public class SchedulerTests
{
    /// <summary>
    /// 10:30 in the morning, added to a date to set the time of day of each schedule.
    /// </summary>
    private static readonly TimeSpan StartOfDay = new(10, 30, 0);

    [Fact]
    public void StartedSchedulerRaisesTheEventWhenAnIntervalScheduleComesDue()
    {
        // A 20 ms tick, so a schedule due every 50 ms fires well within the ten-second wait.
        var scheduler = new Scheduler(TimeSpan.FromMilliseconds(20));
        var eventObj = new ScheduleEventObj(7);
        var schedule = scheduler.AddByTimeInterval("every 50 ms", eventObj, DateTime.Now, DateTime.MaxValue, 0,
            TimeSpan.FromMilliseconds(50), enableRepeats: true, useEndTime: false, useRepeatCount: false, TimeSpan.Zero, 0);
        var fired = new TaskCompletionSource<Schedule>();
        // TrySetResult, because the event can fire more than once before Stop.
        scheduler.OnScheduledEvent += (sender, scheduled) => fired.TrySetResult(scheduled);

        scheduler.Start();
        bool done = fired.Task.Wait(TimeSpan.FromSeconds(10));
        scheduler.Stop();

        Assert.True(done);
        Assert.Same(schedule, fired.Task.Result);
        Assert.Equal(7, fired.Task.Result.EventObj.EventId);
    }

    [Fact]
    public void FireNowRaisesTheEventAtOnce()
    {
        var scheduler = new Scheduler();
        var schedule = scheduler.AddByDays("daily", new ScheduleEventObj(), DateTime.Today + StartOfDay, TimeSpan.Zero, 0, 1);
        Schedule? fired = null;
        scheduler.OnScheduledEvent += (sender, scheduled) => fired = scheduled;

        // FireNow raises the event before it returns, since fired is read right after.
        schedule.FireNow();

        Assert.Same(schedule, fired);
    }

    [Fact]
    public void NextTriggerFollowsEachCalendarRule()
    {
        var scheduler = new Scheduler();
        DateTime start = DateTime.Today + StartOfDay;
        DateTime today = DateTime.Today;
        // Days until the next Monday; if today is a Thursday (4), (1 - 4 + 7) % 7 = 4, and on a
        // Monday the result is 0.
        int daysToMonday = ((int)DayOfWeek.Monday - (int)today.DayOfWeek + 7) % 7;

        // The first trigger is the start itself, today at 10:30.
        Assert.Equal(today + StartOfDay, scheduler.AddByDays("days", new ScheduleEventObj(), start, TimeSpan.Zero, 0, 2).NextTrigger);
        Assert.Equal(today.AddDays(daysToMonday) + StartOfDay,
            scheduler.AddByWeekdays("mondays", new ScheduleEventObj(), start, TimeSpan.Zero, 0, SchedDays.Monday).NextTrigger);
        // Day 15 of the current month, at the start time.
        Assert.Equal(new DateTime(today.Year, today.Month, 15) + StartOfDay,
            scheduler.AddByMonths("months", new ScheduleEventObj(), start, TimeSpan.Zero, 0, 1, 15).NextTrigger);
        // March 1 of the current year, at the start time.
        Assert.Equal(new DateTime(today.Year, 3, 1) + StartOfDay,
            scheduler.AddByYears("years", new ScheduleEventObj(), start, TimeSpan.Zero, 0, 1, 3, 1).NextTrigger);
        // A day the month lacks falls on its last day.
        Assert.Equal(new DateTime(today.Year, today.Month, DateTime.DaysInMonth(today.Year, today.Month)) + StartOfDay,
            scheduler.AddByMonths("month ends", new ScheduleEventObj(), start, TimeSpan.Zero, 0, 1, 31).NextTrigger);
        // February 29 falls on the 28th in a year that is not a leap year.
        Assert.Equal(new DateTime(today.Year, 2, DateTime.DaysInMonth(today.Year, 2)) + StartOfDay,
            scheduler.AddByYears("leap days", new ScheduleEventObj(), start, TimeSpan.Zero, 0, 1, 2, 29).NextTrigger);
        // With no weekdays chosen, AddByWeekdays returns null.
        Assert.Null(scheduler.AddByWeekdays("none", new ScheduleEventObj(), start, TimeSpan.Zero, 0, SchedDays.None));
    }

    [Fact]
    public void RepeatsWithinAWindowStopAfterTheRepeatCount()
    {
        var scheduler = new Scheduler();
        DateTime start = DateTime.Today + StartOfDay;
        var schedule = (ISchedulerFire)scheduler.AddByTimeInterval("four times", new ScheduleEventObj(), start, DateTime.MaxValue, 4,
            TimeSpan.FromMinutes(15), enableRepeats: true, useEndTime: false, useRepeatCount: true, TimeSpan.Zero, 0);

        // Four runs 15 minutes apart from 10:30 make a window ending at 10:30 + 45 minutes; a fire
        // at +30 leaves +45 as the next time.
        schedule.Fire(start.AddMinutes(30), true, false);

        Assert.Equal(start.AddMinutes(45), ((Schedule)schedule).NextTrigger);
        schedule.Fire(start.AddMinutes(60), true, false);
        // A fire at +60 is past the window, so NextTrigger becomes DateTime.MinValue.
        Assert.Equal(DateTime.MinValue, ((Schedule)schedule).NextTrigger);
        // After the window there is no next time, so it is not due.
        Assert.False(schedule.Match(start.AddMinutes(75)));

        // The test names this value everyDay; it is cast from a number rather than built from
        // named flags.
        var everyDay = (SchedDays)127;
        var weekdays = (ISchedulerFire)scheduler.AddByWeekdays("weekdays four times", new ScheduleEventObj(), start, 4,
            TimeSpan.FromMinutes(15), everyDay);
        weekdays.Fire(start.AddMinutes(30), true, false);
        Assert.Equal(start.AddMinutes(45), ((Schedule)weekdays).NextTrigger);

        // Daily repeats end with the day, and the next day starts at the start time.
        var daily = (ISchedulerFire)scheduler.AddByDays("hourly by day", new ScheduleEventObj(), start, TimeSpan.FromHours(1));
        daily.Fire(start, true, false);
        Assert.Equal(start.AddHours(1), ((Schedule)daily).NextTrigger);
        // 10:30 + 13 h is 23:30; one more hour would pass into the next day, so the next trigger
        // is 10:30 the next day.
        daily.Fire(start.AddHours(13), true, false);
        Assert.Equal(start.AddDays(1), ((Schedule)daily).NextTrigger);
    }

    [Fact]
    public void FailedTriggersRetryAtTheAdjustedIntervalUntilTheRetriesAreUsed()
    {
        var scheduler = new RetryingScheduler();
        // A 10-minute retry interval and 2 retries.
        var schedule = (ISchedulerFire)scheduler.AddByDays("retry", new ScheduleEventObj(), DateTime.Today + StartOfDay,
            TimeSpan.FromMinutes(10), 2, 1);
        DateTime now = DateTime.Today + StartOfDay;

        schedule.Fire(now, true, false);
        Assert.True(scheduler.IsInRetry());
        // 10 minutes less half of the scheduler's one-minute tick.
        Assert.False(schedule.MatchRetry(now.AddMinutes(9)));
        Assert.True(schedule.MatchRetry(now.AddMinutes(9.5)));

        // Fired as a retry, with false as the second argument; one retry is used and the schedule
        // stays in retry.
        schedule.Fire(now.AddMinutes(9.5), false, false);
        Assert.True(schedule.IsInRetry());
        schedule.Fire(now.AddMinutes(19), false, false);
        Assert.False(schedule.IsInRetry());
        // The first trigger plus two retries.
        Assert.Equal(3, scheduler.Triggers);
    }

    /// <summary>
    /// A scheduler whose event asks for a retry on every trigger.
    /// </summary>
    private class RetryingScheduler : Scheduler, ISchEvent
    {
        public int Triggers { get; private set; }

        /// <summary>
        /// Sets retryRequired on every call and leaves skipRetryBy unchanged.
        /// </summary>
        bool ISchEvent.Trigger(Schedule schedule, ref bool retryRequired, ref TimeSpan skipRetryBy)
        {
            Triggers++;
            retryRequired = true;
            return true;
        }
    }
}
