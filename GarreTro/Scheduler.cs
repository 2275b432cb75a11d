/*
 * Runs timed events. A Scheduler owns a System.Timers.Timer that, once Start is called, ticks
 * every Interval, one minute by default. On each tick it walks its Schedules list, firing with
 * reset any schedule whose Match says it is due, and otherwise firing without reset any schedule
 * whose retry is due. Each Schedule keeps its own last-firing, reset, skip and retry state and
 * reports a firing back through ISchEvent.Trigger, which raises OnScheduledEvent. The subclasses,
 * except ScheduleByTimeInterval, back-date the last firing and override NextMatchAfter to compute
 * the next due time. The Add methods build a schedule with a fixed set of options, append it to
 * Schedules and return it.
 */
namespace GarreTro
{
    using System;
    using System.Collections.Generic;
    using System.Timers;

    /// <summary>
    /// Payload carried with a schedule; EventId is fixed at construction and defaults to 0.
    /// </summary>
    public class ScheduleEventObj
    {
        public int EventId { get; } = 0;

        public ScheduleEventObj() { }
        public ScheduleEventObj(int eventId) => EventId = eventId;
    }

    /// <summary>
    /// Holds one schedule's timing options and its firing, skip and retry state. The Scheduler
    /// drives it only through ISchedulerFire, and subclasses supply the due-time rule by overriding
    /// NextMatchAfter.
    /// </summary>
    public class Schedule : ISchedulerFire
    {
        public ScheduleEventObj EventObj { get; }
        public string Name { get; }
        public DateTime StartTime { get; }
        public DateTime EndTime { get; }
        public bool UseEndTime { get; }
        public bool EnableRepeats { get; }
        public int RepeatCount { get; }
        public TimeSpan RepeatInterval { get; }
        public bool UseRepeatCount { get; }
        public SchedDays Days { get; }
        public int RetryCount { get; }
        public TimeSpan RetryInterval { get; }

        private readonly Scheduler m_scheduler = null;
        /// <summary>
        /// new DateTime() equals DateTime.MinValue, which the code treats as never fired;
        /// NextMatchAfter also returns MinValue to mean there is no next time.
        /// </summary>
        private DateTime m_lastFired = new DateTime();
        /// <summary>
        /// Stays zero until a last firing exists, and can be negative once the next time has
        /// passed.
        /// </summary>
        private TimeSpan m_timeTillNext = new TimeSpan();
        /// <summary>
        /// Set only by firings with reset, which the timer uses for a matched schedule; retry
        /// firings leave it alone.
        /// </summary>
        private DateTime m_lastReset = new DateTime();
        /// <summary>
        /// True while Fire runs, so Match on an overlapping tick returns false.
        /// </summary>
        private bool m_isFiring = false;
        private bool m_inRetry = false;
        private DateTime m_nextRetry = new DateTime();
        /// <summary>
        /// -1 while not retrying; otherwise the number of retries still allowed.
        /// </summary>
        private int m_retriesLeft = -1;
        /// <summary>
        /// Either flag makes a non-forced Fire record the time without calling Trigger, and
        /// m_skipNext lasts for one non-forced Fire.
        /// </summary>
        private bool m_skipNext = false;
        private bool m_skipAll = false;

        public Schedule(Scheduler scheduler, string name,
            ScheduleEventObj eventObj, DateTime startTime, DateTime endTime, 
            int repeatCount, TimeSpan repeatInterval, bool enableRepeats, bool useEndTime, 
            bool useRepeatCount, TimeSpan retryInterval, int retryCount)
        {
            m_scheduler = scheduler;

            Name = name;
            EventObj = eventObj;
            StartTime = startTime;
            EndTime = endTime;
            RepeatCount = repeatCount;
            RepeatInterval = repeatInterval;
            EnableRepeats = enableRepeats;
            UseEndTime = useEndTime;
            UseRepeatCount = useRepeatCount;
            RetryInterval = retryInterval;
            RetryCount = retryCount;

            // m_lastFired is still MinValue here, so this computes nothing, and the subclass
            // NextMatchAfter, whose fields are not yet set, is not reached. The subclass
            // constructors call InitLastFired afterwards.
            CalcDurationUntil(DateTime.Now);
        }
        /// <summary>
        /// Forced and without reset: ignores the skip flags, and keeps m_lastReset and any retry in
        /// progress.
        /// </summary>
        public void FireNow() => Fire(DateTime.Now, false, true);
        public DateTime LastTrigger => m_lastFired;
        /// <summary>
        /// The later of the next times after the last firing and after the last reset, which is
        /// when Match treats the schedule as due; a MinValue from one side loses to the other.
        /// </summary>
        public DateTime NextTrigger
        {
            get
            {
                DateTime onSchedule = NextMatchAfter(m_lastFired);
                DateTime onReset = NextMatchAfter(m_lastReset);

                return (onSchedule >= onReset) ? onSchedule : onReset;
            }
        }
        public TimeSpan TimeTillNext => m_timeTillNext;
        /// <summary>
        /// Subclasses back-date the last firing by one of their periods so the first due time falls
        /// in the current period. A daily schedule at 08:00 built at 10:00 gets a last firing of
        /// yesterday 10:00 and a next time of 08:00 today, so it is due on the first tick.
        /// </summary>
        protected void InitLastFired(DateTime lastFired)
        {
            this.m_lastFired = lastFired;
            this.CalcDurationUntil(DateTime.Now);
        }
        private void CalcDurationUntil(DateTime now)
        {
            if (m_lastFired != DateTime.MinValue)
                m_timeTillNext = NextTrigger - now; 
        }
        /// <summary>
        /// Gives the time one RepeatInterval after date, or MinValue when repeats are off, the
        /// interval is zero, or the time passes its limit; the repeat-count limit takes precedence
        /// over EndTime. Example: StartTime 09:00, interval 30 minutes and RepeatCount 4 set the
        /// limit at 11:00, so after 10:30 the result is 11:00 and after 10:45 it is MinValue.
        /// </summary>
        protected virtual DateTime NextMatchAfter(DateTime date)
        {
            DateTime nextDate = DateTime.MinValue;

            if (this.EnableRepeats && this.RepeatInterval != TimeSpan.Zero)
            {
                if ((nextDate = date + this.RepeatInterval) != DateTime.MinValue)
                {
                    if (this.UseRepeatCount)
                    {
                        DateTime endDateTime = this.StartTime +
                            TimeSpan.FromMinutes(this.RepeatInterval.TotalMinutes * this.RepeatCount);

                        if (nextDate > endDateTime)
                            nextDate = DateTime.MinValue;
                    }
                    else if (this.UseEndTime && nextDate > this.EndTime)
                        nextDate = DateTime.MinValue;
                }
            }
            return nextDate;
        }
        bool ISchedulerFire.Match(DateTime now) => Match(now);
        /// <summary>
        /// The two next times are measured from different starts. After a reset firing, m_lastFired
        /// and m_lastReset are equal, while a retry firing moves only m_lastFired, so the schedule
        /// is due again only once the later of the two next times has passed.
        /// </summary>
        private bool Match(DateTime now)
        {
            if (m_isFiring)
                return false;

            CalcDurationUntil(now);

            // A MinValue next time means there is none, so it is not due.
            DateTime nextOnSchedule = NextMatchAfter(m_lastFired), nextOnReset = NextMatchAfter(m_lastReset);
            bool onSchedule = (nextOnSchedule != DateTime.MinValue && now >= nextOnSchedule);
            bool onReset = (nextOnReset != DateTime.MinValue && now >= nextOnReset);

            return onSchedule && onReset;
        }
        bool ISchedulerFire.MatchRetry(DateTime now) => MatchRetry(now);
        /// <summary>
        /// Retries are checked only while in retry mode and fall due once the clock reaches
        /// m_nextRetry; the timer asks this only after Match has said no.
        /// </summary>
        private bool MatchRetry(DateTime now)
        {
            if (!m_inRetry)
                return false;

            CalcDurationUntil(now);

            return (now >= m_nextRetry);
        }
        void ISchedulerFire.ResetRetries() => ResetRetries();
        private void ResetRetries()
        {
            if (m_inRetry)
            {
                m_inRetry = false;
                m_retriesLeft = -1;
                m_nextRetry = DateTime.MinValue;
            }
        }
        bool ISchedulerFire.IsInRetry() => IsInRetry();
        private bool IsInRetry()
        {
            return m_inRetry;
        }
        bool ISchedulerFire.Fire(DateTime now, bool reset, bool forced) => Fire(now, reset, forced);
        /// <summary>
        /// Returns false when the firing is not carried out, leaving m_lastFired and the retry
        /// state unchanged. Otherwise it records now as the last firing and updates the retry state
        /// from what Trigger reported.
        /// </summary>
        private bool Fire(DateTime now, bool reset, bool forced)
        {
            bool trigger;

            // The finally clears the flag on every exit, including the early return of false and
            // an exception from an event handler.
            m_isFiring = true;
            try
            {
                // A reset drops any pending retry and starts the reset clock at now.
                if (reset)
                {
                    ResetRetries();
                    m_lastReset = now;
                }
                trigger = forced || (!m_skipAll && !m_skipNext);
                if (!forced)
                    m_skipNext = false;
                // Without a scheduler, only the reset and skip state change, and m_lastFired stays
                // as it was.
                if (m_scheduler != null)
                {
                    bool retryRequired = false;
                    TimeSpan skipRetryBy = TimeSpan.Zero;
                    bool firedOk = false;

                    if (trigger)
                    {
                        // Scheduler implements ISchEvent, so the cast gives its Trigger.
                        ISchEvent schedulerEvents = m_scheduler as ISchEvent;

                        if (schedulerEvents != null)
                        {
                            // A schedule that has never fired, such as a ScheduleByTimeInterval on
                            // its first due tick, only records the time here; the event is raised
                            // from the next firing on.
                            if (m_lastFired != DateTime.MinValue)
                                firedOk = schedulerEvents.Trigger(this, ref retryRequired, ref skipRetryBy);
                            else firedOk = true;
                        }
                    }
                    else
                    {
                        firedOk = true;
                        retryRequired = false;
                    }
                    if (!firedOk)
                        return false;

                    m_lastFired = now;
                    if (!retryRequired)
                        ResetRetries();
                    else
                    {
                        // Retry mode starts with RetryCount retries, and later retry firings keep
                        // the count they have.
                        if (!m_inRetry)
                        {
                            m_inRetry = true;
                            m_retriesLeft = RetryCount;
                        }

                        TimeSpan retryBy = RetryInterval;

                        // The retry is pushed past skipRetryBy by spending one retry per
                        // RetryInterval. Example: with RetryInterval 5 minutes, skipRetryBy 12 and
                        // 10 retries left, the loop leaves 7 and retryBy 15, the decrement below
                        // leaves 6, and the next retry is 15 minutes away.
                        if (skipRetryBy > TimeSpan.Zero)
                        {
                            retryBy = TimeSpan.Zero;
                            while (m_retriesLeft >= 0)
                            {
                                m_retriesLeft--;
                                retryBy += RetryInterval;
                                if (retryBy > skipRetryBy)
                                    break;
                            }
                            // Keeping at least 2 before the decrement below means a skip always
                            // leaves one retry scheduled.
                            if (m_retriesLeft < 2)
                                m_retriesLeft = 2;
                        }
                        // Each retry firing spends one. With RetryCount 2 and no skip, the
                        // failures leave 1, then 0, and the third ends retry mode, so two retry
                        // firings happen.
                        if (--m_retriesLeft < 0)
                        {
                            ResetRetries();
                        }
                        else
                        {
                            // The next retry is never sooner than skipRetryBy.
                            if (retryBy < skipRetryBy)
                                retryBy = skipRetryBy;
                            m_nextRetry = now + retryBy;
                        }
                    }
                }
            }
            finally
            {
                m_isFiring = false;
            }
            return true;
        }
    }
    /// <summary>
    /// Fires every DaysInterval days at StartTime's time of day, with optional repeats inside the
    /// day.
    /// </summary>
    public class ScheduleByDays : Schedule
    {
        public int DaysInterval { get; }

        public ScheduleByDays(Scheduler scheduler, string name,
            ScheduleEventObj eventObj, 
            DateTime startTime, DateTime endTime, int repeatCount, TimeSpan repeatInterval,
            bool enableRepeats, bool useEndTime, bool useRepeatCount,
            TimeSpan retryInterval, int retryCount, int daysInterval)
            : base(scheduler, name, eventObj, startTime, endTime, repeatCount, repeatInterval,
                 enableRepeats, useEndTime, useRepeatCount, retryInterval, retryCount)
        {
            this.DaysInterval = daysInterval;
            this.InitLastFired(DateTime.Now.AddDays(-this.DaysInterval));
        }

        protected override DateTime NextMatchAfter(DateTime date)
        {
            // With hourly repeats from 08:00, a firing at 22:30 gives 23:30 the same day. A firing
            // at 23:30 gives 00:30 on the next day, which fails the same-day test below and falls
            // through to the next period.
            DateTime result = base.NextMatchAfter(date);

            // Repeats stay within the day of the last firing, from StartTime's time of day on.
            if (result != DateTime.MinValue && result.Date == date.Date && result.TimeOfDay >= this.StartTime.TimeOfDay)
                return result;

            // Example: DaysInterval 2, a last firing on day 3 at 17:00 and StartTime 09:30 give
            // day 5 at 09:30.
            return date.AddDays(this.DaysInterval).Date + this.StartTime.TimeOfDay;
        }

    }
    /// <summary>
    /// Fires on DayOfTheMonth every MonthsInterval months at StartTime's time of day.
    /// </summary>
    public class ScheduleByMonths : Schedule
    {
        public int MonthsInterval { get; }
        public int DayOfTheMonth { get; }

        public ScheduleByMonths(Scheduler scheduler, string name,
            ScheduleEventObj eventObj,
            DateTime startTime, DateTime endTime, int repeatCount, TimeSpan repeatInterval,
            bool enableRepeats, bool useEndTime, bool useRepeatCount,
            TimeSpan retryInterval, int retryCount, int monthsInterval,
            int dayOfTheMonth)
            : base(scheduler, name, eventObj, startTime, endTime, repeatCount, repeatInterval,
                 enableRepeats, useEndTime, useRepeatCount, retryInterval, retryCount)
        {
            this.MonthsInterval = monthsInterval;
            this.DayOfTheMonth = dayOfTheMonth;
            this.InitLastFired(DateTime.Now.AddMonths(-this.MonthsInterval));
        }

        protected override DateTime NextMatchAfter(DateTime date)
        {
            // A repeat time from the base rule wins when there is one; the Add method for this
            // type turns repeats off.
            DateTime result = base.NextMatchAfter(date);

            if (result != DateTime.MinValue)
                return result;

            // Only the year and month of the moved date are used, and the day comes from
            // DayOfTheMonth; a value below 1 makes the DateTime constructor throw. Example:
            // interval 1 from a day in January with DayOfTheMonth 31 lands on the last day of
            // February.
            DateTime date2 = date.AddMonths(this.MonthsInterval);

            // A day the target month lacks falls on its last day, for example 31 on the 30th.
            return new DateTime(date2.Year, date2.Month, Math.Min(this.DayOfTheMonth, DateTime.DaysInMonth(date2.Year, date2.Month))).Date + this.StartTime.TimeOfDay;
        }

    }
    /// <summary>
    /// Uses the base rule alone and leaves m_lastFired unset. With repeats on, the first tick is
    /// due and only records the time, and each later firing comes RepeatInterval after the previous
    /// one, counted from the ticks rather than from StartTime. With repeats off it is never due.
    /// </summary>
    public class ScheduleByTimeInterval : Schedule
    {
        public ScheduleByTimeInterval(
            Scheduler scheduler, string name,
            ScheduleEventObj eventObj,
            DateTime startTime, DateTime endTime, int repeatCount, TimeSpan repeatInterval,
            bool enableRepeats, bool useEndTime, bool useRepeatCount,
            TimeSpan retryInterval, int retryCount)
            : base(scheduler, name, eventObj, startTime, endTime, repeatCount, repeatInterval,
                 enableRepeats, useEndTime, useRepeatCount, retryInterval, retryCount)
        { }
    }

    /// <summary>
    /// Fires at StartTime's time of day on the weekdays flagged in DaysOfWeek.
    /// </summary>
    public class ScheduleByWeekdays : Schedule
    {
        public SchedDays DaysOfWeek { get; }

        public ScheduleByWeekdays(
            Scheduler scheduler, string name, 
            ScheduleEventObj eventObj,
            DateTime startTime, DateTime endTime, int repeatCount, TimeSpan repeatInterval,
            bool enableRepeats, bool useEndTime, bool useRepeatCount,
            TimeSpan retryInterval, int retryCount,
            SchedDays daysOfWeek)
            : base(scheduler, name, eventObj, startTime, endTime, repeatCount, repeatInterval,
                 enableRepeats, useEndTime, useRepeatCount, retryInterval, retryCount)
        {
            this.DaysOfWeek = daysOfWeek;
            // Back-dating by one day lets today count when today is flagged.
            this.InitLastFired(DateTime.Now.AddDays(-1));
        }

        private bool MatchDay(DateTime date, SchedDays sdDay, DayOfWeek sysDay) =>
            (this.DaysOfWeek & sdDay) == sdDay && date.DayOfWeek == sysDay;

        protected override DateTime NextMatchAfter(DateTime date)
        {
            DateTime result = base.NextMatchAfter(date);

            if (result != DateTime.MinValue)
                return result;

            // The search starts on the day after date. From Wednesday 10:00 with Wednesday and
            // Friday flagged, Thursday fails and the result is Friday at StartTime's time of day.
            result = date.AddDays(1).Date + this.StartTime.TimeOfDay;

            bool match = false;

            // The loop ends only when a flagged day is reached, so DaysOfWeek needs at least one
            // of the seven day flags; the Add methods return null for SchedDays.None.
            while (!match)
            {
                match =
                    (MatchDay(result, SchedDays.Sunday, DayOfWeek.Sunday)) ||
                    (MatchDay(result, SchedDays.Monday, DayOfWeek.Monday)) ||
                    (MatchDay(result, SchedDays.Tuesday, DayOfWeek.Tuesday)) ||
                    (MatchDay(result, SchedDays.Wednesday, DayOfWeek.Wednesday)) ||
                    (MatchDay(result, SchedDays.Thursday, DayOfWeek.Thursday)) ||
                    (MatchDay(result, SchedDays.Friday, DayOfWeek.Friday)) ||
                    (MatchDay(result, SchedDays.Saturday, DayOfWeek.Saturday));
                if (!match)
                    result = result.AddDays(1);
            }
            return result;
        }

    }
    /// <summary>
    /// Fires on DayOfTheMonth of MonthOfTheYear every YearsInterval years at StartTime's time of
    /// day.
    /// </summary>
    public class ScheduleByYears : Schedule
    {
        public int YearsInterval { get; }
        public int MonthOfTheYear { get; }
        public int DayOfTheMonth { get; }

        public ScheduleByYears(
            Scheduler scheduler, string name,
            ScheduleEventObj eventObj,
            DateTime startTime, DateTime endTime, int repeatCount, TimeSpan repeatInterval,
            bool enableRepeats, bool useEndTime, bool useRepeatCount,
            TimeSpan retryInterval, int retryCount,
            int yearsInterval, int monthOfTheYear, int dayOfTheMonth)
            : base(scheduler, name, eventObj, startTime, endTime, repeatCount, repeatInterval,
                 enableRepeats, useEndTime, useRepeatCount, retryInterval, retryCount)
        {
            this.YearsInterval = yearsInterval;
            this.MonthOfTheYear = monthOfTheYear;
            this.DayOfTheMonth = dayOfTheMonth;
            this.InitLastFired(DateTime.Now.AddYears(-this.YearsInterval));
        }

        protected override DateTime NextMatchAfter(DateTime date)
        {
            DateTime result = base.NextMatchAfter(date);

            if (result != DateTime.MinValue)
                return result;

            // Only the year of the moved date is kept. With interval 1, any day of one year gives
            // DayOfTheMonth of MonthOfTheYear in the next year, even if that month is still ahead
            // in the current year.
            DateTime date2 = date.AddYears(this.YearsInterval);

            // A day the target month lacks falls on its last day, such as February 29 on the 28th
            // in a non-leap target year. An invalid month still throws.
            date2 = new DateTime(date2.Year, this.MonthOfTheYear, Math.Min(this.DayOfTheMonth, DateTime.DaysInMonth(date2.Year, this.MonthOfTheYear)));

            return date2.Date + this.StartTime.TimeOfDay;
        }
    }
    public class Scheduler : ISchEvent
    {
        /// <summary>
        /// Starts with an empty handler, so raising it needs no subscriber.
        /// </summary>
        public event ScheduledEvent OnScheduledEvent = delegate { };
        public List<Schedule> Schedules { get; } = new List<Schedule>();
        /// <summary>
        /// Tick period of the timer; due and retry times are checked only on ticks, so firings can
        /// lag by up to one Interval.
        /// </summary>
        public TimeSpan Interval { get; }

        public Scheduler() : this(TimeSpan.FromMinutes(1)) { }
        public Scheduler(TimeSpan interval)
        {
            this.Interval = interval;
            // The timer is built here but left stopped until Start.
            InitTimer();
        }
        private Timer m_timer = null;

        /// <summary>
        /// InitTimer builds the timer only once, so calling Start after Stop reuses it.
        /// </summary>
        public void Start()
        {
            InitTimer();
            m_timer.Start();
        }
        public void Stop() => m_timer?.Stop();
        /// <summary>
        /// Passes every option through unchanged; unlike the other Add methods that take a retry
        /// interval, this one does not adjust it.
        /// </summary>
        public Schedule AddByTimeInterval(string name, 
            ScheduleEventObj eventObj, DateTime startTime, DateTime endTime,
            int repeatCount, TimeSpan repeatInterval,
            bool enableRepeats, bool useEndTime, bool useRepeatCount,
            TimeSpan retryInterval, int retryCount)
        {
            ScheduleByTimeInterval schedule = new ScheduleByTimeInterval(
                this, name, eventObj, startTime, endTime, repeatCount,
                repeatInterval, enableRepeats, useEndTime, useRepeatCount, retryInterval, retryCount);

            Schedules.Add(schedule);

            return schedule;
        }
        /// <summary>
        /// Repeats every repeatInterval until endTime, with no retries.
        /// </summary>
        public Schedule AddByWeekdays(string name, ScheduleEventObj eventObj, 
            DateTime startTime, DateTime endTime, TimeSpan repeatInterval,
            SchedDays daysOfWeek)
        {
            if (daysOfWeek == SchedDays.None)
                return null;

            ScheduleByWeekdays schedule = new ScheduleByWeekdays(this, name, eventObj,
                startTime, endTime, 0, repeatInterval, true, true, false, TimeSpan.Zero, 0, daysOfWeek);

            Schedules.Add(schedule);

            return schedule;
        }
        /// <summary>
        /// Repeats every repeatInterval up to repeatCount intervals after startTime, with no
        /// retries.
        /// </summary>
        public Schedule AddByWeekdays(string name, ScheduleEventObj eventObj,
            DateTime startTime, int repeatCount, TimeSpan repeatInterval,
            SchedDays daysOfWeek)
        {
            if (daysOfWeek == SchedDays.None)
                return null;

            ScheduleByWeekdays schedule = new ScheduleByWeekdays(this, name, eventObj,
                startTime, DateTime.MinValue, repeatCount, repeatInterval, true, false, 
                true, TimeSpan.Zero, 0, daysOfWeek);

            Schedules.Add(schedule);

            return schedule;
        }
        /// <summary>
        /// One firing per flagged day, retried up to retryCount times.
        /// </summary>
        public Schedule AddByWeekdays(string name, ScheduleEventObj eventObj,
            DateTime startTime, TimeSpan retryInterval, int retryCount,
            SchedDays daysOfWeek)
        {
            if (daysOfWeek == SchedDays.None)
                return null;

            ScheduleByWeekdays schedule = new ScheduleByWeekdays(this, name, eventObj,
                startTime, DateTime.MinValue, 0, TimeSpan.Zero, false, false, 
                false, AdjustedRetryInterval(retryInterval), retryCount, daysOfWeek);

            Schedules.Add(schedule);

            return schedule;
        }
        public Schedule AddByDays(string name, ScheduleEventObj eventObj,
            DateTime startTime, TimeSpan repeatInterval)
        {
            // This fires every day and repeats within the day. With the end time and the repeat
            // count switched off, ScheduleByDays ends the repeats at the end of each day.
            ScheduleByDays schedule = new ScheduleByDays(this, name, eventObj,
                startTime, DateTime.MinValue, -1, repeatInterval, true, false, false,
                TimeSpan.Zero, 0, 1);

            Schedules.Add(schedule);

            return schedule;
        }
        /// <summary>
        /// One firing every daysInterval days at startTime's time of day, with retries.
        /// </summary>
        public Schedule AddByDays(string name, ScheduleEventObj eventObj,
            DateTime startTime, TimeSpan retryInterval, int retryCount, int daysInterval)
        {
            ScheduleByDays schedule = new ScheduleByDays(this, name, eventObj,
                startTime, DateTime.MinValue, 0, TimeSpan.Zero, false, false, 
                false, AdjustedRetryInterval(retryInterval), retryCount, daysInterval);

            Schedules.Add(schedule);

            return schedule;
        }
        public Schedule AddByMonths(string name, ScheduleEventObj eventObj,
            DateTime startTime, TimeSpan retryInterval, int retryCount, int monthsInterval,
            int dayOfMonth)
        {
            ScheduleByMonths schedule = new ScheduleByMonths(this, name, eventObj,
                startTime, DateTime.MinValue, 0, TimeSpan.Zero, false, false, 
                false, AdjustedRetryInterval(retryInterval), retryCount, monthsInterval, dayOfMonth);

            Schedules.Add(schedule);

            return schedule;
        }
        public Schedule AddByYears(string name, ScheduleEventObj eventObj,
            DateTime startTime, TimeSpan retryInterval, int retryCount, 
            int yearsInterval, int monthOfYear, int dayOfMonth)
        {
            ScheduleByYears schedule = new ScheduleByYears(this, name, eventObj,
                startTime, DateTime.MinValue, 0, TimeSpan.Zero, false, false, 
                false, AdjustedRetryInterval(retryInterval), retryCount, yearsInterval,
                monthOfYear, dayOfMonth);

            Schedules.Add(schedule);

            return schedule;
        }
        private void InitTimer()
        {
            if (m_timer == null)
            {
                m_timer = new Timer();
                m_timer.Interval = this.Interval.TotalMilliseconds;
                m_timer.AutoReset = true;
                m_timer.Elapsed += new ElapsedEventHandler(IntervalTimerElapsed);
                m_timer.Enabled = false;
            }
        }
        /// <summary>
        /// Every schedule is checked against the same instant. A regular match fires with reset,
        /// which also cancels a pending retry, and a retry is tried only when no regular firing is
        /// due. This handler runs on a thread-pool thread.
        /// </summary>
        private void IntervalTimerElapsed(object sender, ElapsedEventArgs e)
        {
            DateTime now = DateTime.Now;

            foreach (ISchedulerFire schedule in this.Schedules)
            {
                if (schedule.Match(now))
                    schedule.Fire(now, true, false);
                else if (schedule.MatchRetry(now))
                    schedule.Fire(now, false, false);
            }
        }
        public void ResetRetries()
        {
            foreach (ISchedulerFire schedule in this.Schedules)
                schedule.ResetRetries();
        }
        /// <summary>
        /// True as soon as any schedule is in retry mode.
        /// </summary>
        public bool IsInRetry()
        {
            foreach (ISchedulerFire schedule in this.Schedules)
            {
                if (schedule.IsInRetry())
                    return true;
            }
            return false;
        }
        bool ISchEvent.Trigger(Schedule schedule, ref bool retryRequired, ref TimeSpan skipRetryBy) =>
            Trigger(schedule, ref retryRequired, ref skipRetryBy);
        /// <summary>
        /// Raises OnScheduledEvent synchronously and always reports success, no retry and no retry
        /// delay.
        /// </summary>
        private bool Trigger(Schedule schedule, ref bool retryRequired, ref TimeSpan skipRetryBy )
        {
            OnScheduledEvent?.Invoke(this, schedule);
            retryRequired = false;
            skipRetryBy = new TimeSpan();
            return true;
        }
        /// <summary>
        /// A retry interval longer than the tick is cut by half a tick: with a 1-minute tick, 10
        /// minutes becomes 9.5, so the retry falls due on the tick near 10 minutes later even if
        /// that tick's clock reading is a little short of it. Intervals up to one tick are kept.
        /// </summary>
        private TimeSpan AdjustedRetryInterval(TimeSpan originalInterval)
        {
            TimeSpan result = originalInterval;

            if (result > this.Interval)
                result = result - TimeSpan.FromMinutes(Interval.TotalMinutes / 2.0);
            return result;
        }
        public delegate void ScheduledEvent(Scheduler sender, Schedule scheduledEvent);
    }
}
