/*
 * Pins the date and time extensions and EventTimer to fixed results: rounding and truncating to
 * units, epoch and Julian conversions, week bounds, and duration and date formatting.
 */
using GarreTro;

namespace GarreTro.Tests;

public class DatesAndTimesTests
{
    /// <summary>
    /// A Monday at 11:32:29.600, so truncating drops the 600 ms while rounding carries them up.
    /// </summary>
    private static readonly DateTime Sample = new(2012, 9, 10, 11, 32, 29, 600);

    [Fact]
    public void TruncAndRoundWorkOnEachUnit()
    {
        Assert.Equal(new DateTime(2012, 9, 10, 11, 32, 0), Sample.TruncToMinutes());
        Assert.Equal(new DateTime(2012, 9, 10, 11, 32, 30), Sample.RoundToSeconds());
        // Adding 0.4 s gives exactly 11:32:30.000, and that half minute rounds up to 11:33.
        Assert.Equal(new DateTime(2012, 9, 10, 11, 33, 0), Sample.AddSeconds(0.4).RoundToMinutes());
        // Taking 0.6 s away gives 11:32:29.000, which rounds down.
        Assert.Equal(new DateTime(2012, 9, 10, 11, 32, 0), Sample.AddSeconds(-0.6).RoundToMinutes());
        Assert.Equal(new DateTime(2012, 9, 1), Sample.RoundToMonths());
        // September lies past mid-year, so the year rounds up to 2013.
        Assert.Equal(new DateTime(2013, 1, 1), Sample.RoundToYears());
        Assert.Equal(new DateTime(2012, 9, 10, 11, 30, 0), Sample.TruncMinutes(15));
        // 11:32 is 2 minutes into the 15-minute step that starts at 11:30, so rounding and
        // truncating agree.
        Assert.Equal(new DateTime(2012, 9, 10, 11, 30, 0), Sample.RoundMinutes(15));
        Assert.Equal(TimeSpan.FromSeconds(-60), TimeSpan.FromSeconds(-90).TruncMinutes());
        // For negative spans, truncation moves toward zero (-60 s) and the half minute rounds away
        // from zero (-120 s).
        Assert.Equal(TimeSpan.FromSeconds(-120), TimeSpan.FromSeconds(-90).RoundMinutes());
        Assert.True(Sample.IsEqualToMinutes(Sample.AddSeconds(-20)));
        Assert.False(Sample.IsEqualToSeconds(Sample.AddSeconds(1)));
    }

    [Fact]
    public void EpochAndJulianDatesRoundTrip()
    {
        Assert.Equal(1347276749, Sample.ToEpoch());
        // The epoch value holds whole seconds only, so the round trip gives the truncated sample.
        Assert.Equal(Sample.TruncToSeconds(), DateTimeExt.FromEpoch(Sample.ToEpoch()));
        Assert.Equal(new DateTime(1970, 1, 1, 0, 0, 1, 500), DateTimeExt.FromEpochMSec(1500));
        // Noon on 1 January 2000 is Julian day 2451545.0.
        Assert.Equal(2451545.0, new DateTime(2000, 1, 1, 12, 0, 0).ToJulianDate());
        Assert.Equal(Sample, DateTimeExt.FromJulianDate(Sample.ToJulianDate()));
    }

    [Fact]
    public void WeeksStartOnTheGivenDay()
    {
        DateTime monday = new(2012, 9, 10, 11, 0, 0);

        // Monday lies 5 days after the most recent Wednesday.
        Assert.Equal(5, monday.OffsetDayOfWeek(DayOfWeek.Wednesday));
        // Without a day given, weeks start on Sunday.
        Assert.Equal(new DateTime(2012, 9, 9), monday.StartOfWeek());
        Assert.Equal(new DateTime(2012, 9, 5), monday.StartOfWeek(DayOfWeek.Wednesday));
        Assert.Equal(new DateTime(2012, 9, 15, 23, 59, 59, 999), monday.EndOfWeek());
        Assert.Equal(new DateTime(2012, 9, 9), monday.FirstDayOfTheWeek());
        Assert.True(monday.DateIsInTheSameWeek(new DateTime(2012, 9, 15)));
        // Sunday the 16th starts the next week.
        Assert.False(monday.DateIsInTheSameWeek(new DateTime(2012, 9, 16)));
    }

    [Fact]
    public void DurationsFormatRoundedWithTheirSign()
    {
        TimeSpan duration = new(1, 2, 3, 4, 600);

        // One day and 2 hours show as 26 hours; hours do not wrap.
        Assert.Equal("26:03:04.600", duration.ToString(TimeFmt.hmsi));
        Assert.Equal("26:03:05", duration.ToString(TimeFmt.hms));
        Assert.Equal("26:03", duration.ToString(TimeFmt.hm));
        // Minus 30 seconds rounds to one minute and keeps its sign.
        Assert.Equal("-0:01", TimeSpan.FromSeconds(-30).ToString(TimeFmt.hm));
        Assert.Equal("0:01", TimeSpan.FromSeconds(-30).ToString(TimeFmt.hm, absoluteDuration: true));
    }

    [Fact]
    public void DatesFormatOnATwelveOrTwentyFourHourClock()
    {
        DateTime midnight = new(2012, 9, 5, 0, 5, 7, 4);

        // With false the clock is 12-hour, so hour 0 shows as 12 AM.
        Assert.Equal("2012-09-05 12:05:07.004 AM", midnight.ToString(DateFmt.YMDhmsi, false));
        Assert.Equal("2012-09-05 0:05", midnight.ToString(DateFmt.YMDhm, true));
        Assert.Equal("1:00 PM", new DateTime(2012, 9, 5, 13, 0, 0).ToString(DateFmt.hm, false));
        Assert.Equal("2012-09-05", midnight.ToString(DateFmt.YMD, false));
        Assert.Equal("2012-09-05 00:05:07.004", midnight.DateTimeSQLiteStr());
    }

    [Fact]
    public void EventTimerPadsDurationsAndStops()
    {
        // With the third flag set, milliseconds are shown; the text is padded to 13 characters.
        Assert.Equal("  1:02:03.045", EventTimer.GetDurationPadded(new TimeSpan(0, 1, 2, 3, 45), false, true));
        Assert.Equal(" 26:00:00", EventTimer.GetDurationPadded(TimeSpan.FromHours(26), true, false));
        // With both flags set, 999 ms comes out as blanks of that same width.
        Assert.Equal(new string(' ', 13), EventTimer.GetDurationPadded(TimeSpan.FromMilliseconds(999), true, true));
        Assert.Equal("0:00:00", EventTimer.GetDurationTrim(TimeSpan.Zero, false, false));

        var timer = new EventTimer();
        // The sleep gives Duration a floor of 20 ms for the check below.
        Thread.Sleep(20);
        timer.Stop();

        Assert.False(timer.Running);
        Assert.True(timer.Duration >= TimeSpan.FromMilliseconds(20));
        Assert.Matches(@"^0:00:00\.\d{3}$", timer.DurationStr);
    }
}
