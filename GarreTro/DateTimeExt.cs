/*
 * Extension methods that convert DateTime to and from Julian dates, Unix epoch seconds and an
 * SQLite-style text form, find week boundaries, and truncate or round dates and time spans to a
 * unit. The fixed-unit TruncTo* methods rebuild a DateTime from its fields. The general Trunc and
 * Round overloads work on TimeSpan tick counts and apply only to the time of day, so their grid
 * restarts at each midnight. Each RoundTo* method shifts the value forward by about half a unit
 * and then calls the matching TruncTo*, and the IsEqualTo* methods compare two values after that
 * rounding.
 */
namespace GarreTro;

// ************************************************************************************************
/// <summary>
/// These functions offer support for dates and times.  Most notably the "Trunc" and "Round"
/// functions are the most notable feature here.
/// <para/>
/// For "rounding", half of the unit is added before truncating.
/// For instance, RoundToMinutes:
///    2012-09-10 11:32:29 rounds down to 2012-09-10 11:32:00
///    2012-09-10 11:32:30 rounds up to   2012-09-10 11:33:00
///    2012-09-10 11:32:31 rounds up to   2012-09-10 11:33:00
/// <para/>
/// </summary>
// ************************************************************************************************
public static class DateTimeExt
{
    // this is easier to look up, the slightly-offset 2415018.5 is for dates after 3/1/1900
    public static double ToJulianDate(this DateTime datetime) => datetime.ToOADate() + 2415018.5;

    /// <summary>
    /// Inverse of ToJulianDate: the same offset is subtracted and FromOADate rebuilds the DateTime.
    /// </summary>
    public static DateTime FromJulianDate(double julian) => DateTime.FromOADate(julian - 2415018.5);

    public static long ToEpoch(this DateTime dateTime)
    {
        // DateTime subtraction ignores Kind, so local and UTC values are both measured from
        // 1970-01-01 as if on one clock. The cast drops fractional seconds toward zero, e.g. 1.9 s
        // gives 1.
        return (long)(dateTime - new DateTime(1970, 1, 1)).TotalSeconds;
    }

    public static DateTime FromEpoch(long epoch)
    {
        // The result has Kind Unspecified; negative epochs give dates before 1970.
        return new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified).AddSeconds(epoch);
    }

    public static DateTime FromEpochMSec(long epoch)
    {
        return new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified).AddMilliseconds(epoch);
    }

    /// <summary>
    /// Fields are zero-padded, so 2012-09-05 08:03:07.004 becomes "2012-09-05 08:03:07.004".
    /// </summary>
    public static string DateTimeSQLiteStr(this DateTime datetime)
    {
        return $"{datetime.Year:0000}-{datetime.Month:00}-{datetime.Day:00} {datetime.Hour:00}:{datetime.Minute:00}:{datetime.Second:00}.{datetime.Millisecond:000}";
    }

    public static bool DateIsInTheSameWeek(this DateTime date1, DateTime date2)
    {
        DateTime firstDayOfWeek1 = FirstDayOfTheWeek(date1);
        DateTime firstDayOfWeek2 = FirstDayOfTheWeek(date2);
        return firstDayOfWeek1 == firstDayOfWeek2;
    }

    public static DateTime FirstDayOfTheWeek(this DateTime date)
    {
        System.Globalization.Calendar cal = System.Globalization.DateTimeFormatInfo.CurrentInfo.Calendar;
        // The calendar's day number (Sunday = 0) is subtracted, so the result is the Sunday on or
        // before date, at midnight, whatever the culture's first day of week. DateIsInTheSameWeek
        // therefore compares Sunday-based weeks.
        return date.Date.AddDays(-1 * (int)cal.GetDayOfWeek(date));
    }

    /// <summary>
    /// Gives the days since the most recent startOfWeek, from 0 to 6. The added 7 keeps the left
    /// operand non-negative before %, e.g. Wednesday (3) with a Friday (5) start gives (7 - 2) % 7
    /// = 5.
    /// </summary>
    public static int OffsetDayOfWeek(this DateTime current, DayOfWeek startOfWeek) => (7 + (current.DayOfWeek - startOfWeek)) % 7;

    public static DateTime StartOfWeek(this DateTime current, DayOfWeek startOfWeek = DayOfWeek.Sunday)
    {
        var offset = current.OffsetDayOfWeek(startOfWeek);
        return current.AddDays(-1 * offset).Date;
    }

    public static DateTime EndOfWeek(this DateTime current, DayOfWeek startOfWeek = DayOfWeek.Sunday)
    {
        // The *last* day of the week.
        var offset = current.OffsetDayOfWeek(startOfWeek);
        // A Wednesday with a Sunday start has offset 3, so 3 days are added to reach Saturday.
        // Midnight plus one day minus 1 ms then gives Saturday 23:59:59.999.
        var endOfWeek = current.AddDays(6 - offset);
        endOfWeek = endOfWeek.Date;     
        endOfWeek = endOfWeek.AddDays(1);
        endOfWeek = endOfWeek.AddMilliseconds(-1);
        return endOfWeek;
    }

    //# MilliSecond Rounding
    public static DateTime TruncToMilliseconds(this DateTime dt) => new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, dt.Millisecond);

    //# Second Rounding
    public static DateTime TruncToSeconds(this DateTime dt) => new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, 0);

    //# Minute Rounding
    public static DateTime TruncToMinutes(this DateTime dt) => new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, 0, 0);

    //# Hour Rounding
    public static DateTime TruncToHours(this DateTime dt) => new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, 0, 0, 0);

    //# Day Rounding
    public static DateTime TruncToDays(this DateTime dt) => new DateTime(dt.Year, dt.Month, dt.Day);

    //# Month Rounding
    public static DateTime TruncToMonths(this DateTime dt) => new DateTime(dt.Year, dt.Month, 1);

    //# Year Rounding
    public static DateTime TruncToYears(this DateTime dt) => new DateTime(dt.Year, 1, 1);

    //# General Rounding
    public static DateTime Trunc(this DateTime dateTime, TimeSpan rnd)
    {
        // A zero rnd returns the input unchanged. Only TimeOfDay is truncated, so with a 7-minute
        // step 00:10 becomes 00:07, and any step of a day or more yields midnight of the same
        // date.
        if (rnd == TimeSpan.Zero) return dateTime;
        return dateTime.Date + Trunc(dateTime.TimeOfDay, rnd);
    }

    public static DateTime TruncSeconds(this DateTime date, double seconds = 1d) => date.Trunc(TimeSpan.FromSeconds(seconds));

    public static DateTime TruncMinutes(this DateTime date, double minutes = 1d) => date.Trunc(TimeSpan.FromMinutes(minutes));

    public static DateTime TruncHours(this DateTime date, double hours = 1d) => date.Trunc(TimeSpan.FromHours(hours));

    //# General Rounding
    public static TimeSpan Trunc(this TimeSpan time, TimeSpan rnd)
    {
        // Returning early here also keeps the modulo below from dividing by zero.
        if (rnd == TimeSpan.Zero) return time;

        long rndTicks = rnd.Ticks;
        long timeTicks = time.Ticks;
        // C# % keeps the sign of the dividend, so negative spans truncate toward zero: -90 s with
        // a 60 s step gives -90 - (-30) = -60 s.
        return TimeSpan.FromTicks(timeTicks - (timeTicks % rndTicks));
    }

    public static TimeSpan TruncSeconds(this TimeSpan time, double seconds = 1d) => time.Trunc(TimeSpan.FromSeconds(seconds));

    public static TimeSpan TruncMinutes(this TimeSpan time, double minutes = 1d) => time.Trunc(TimeSpan.FromMinutes(minutes));

    public static TimeSpan TruncHours(this TimeSpan time, double hours = 1d) => time.Trunc(TimeSpan.FromHours(hours));

    //# Rounding

    public static DateTime RoundToMilliseconds(this DateTime dt) => TruncToMilliseconds(dt.AddMilliseconds(0.5));

    public static DateTime RoundToSeconds(this DateTime dt) => TruncToSeconds(dt.AddSeconds(0.5));

    public static DateTime RoundToMinutes(this DateTime dt) => TruncToMinutes(dt.AddMinutes(0.5));

    public static DateTime RoundToHours(this DateTime dt) => TruncToHours(dt.AddHours(0.5));

    // minute and smaller are added and rounded to the nearest day
    public static DateTime RoundToDays(this DateTime dt) => TruncToDays(dt.AddDays(0.5));

    // day and smaller are populated before rounding
    public static DateTime RoundToMonths(this DateTime dt) => TruncToMonths(dt.AddDays(0.5 * 30));

    // month and smaller are populated before rounding
    public static DateTime RoundToYears(this DateTime dt) => TruncToYears(dt.AddMonths(6));

    //# General Rounding
    public static DateTime Round(this DateTime dateTime, TimeSpan rnd)
    {
        if (rnd == TimeSpan.Zero) return dateTime;
        // Rounding can carry the time of day up to 24:00, which rolls into the next date: 23:59:45
        // with a 1-minute step gives midnight of the following day.
        return dateTime.Date + Round(dateTime.TimeOfDay, rnd);
    }

    public static DateTime RoundSeconds(this DateTime date, double seconds = 1d) => date.Round(TimeSpan.FromSeconds(seconds));

    public static DateTime RoundMinutes(this DateTime date, double minutes = 1d) => date.Round(TimeSpan.FromMinutes(minutes));

    public static DateTime RoundHours(this DateTime date, double hours = 1d) => date.Round(TimeSpan.FromHours(hours));

    //# General Rounding
    public static TimeSpan Round(this TimeSpan time, TimeSpan rnd)
    {
        if (rnd == TimeSpan.Zero) return time;

        long rndTicks = rnd.Ticks;
        // Half a step is added in the direction of the sign, then the value is truncated toward
        // zero, so halves round away from zero. With a 60 s step, 90 s becomes 120 and stays 120
        // s; 89 s becomes 119 and gives 60 s; -90 s becomes -120 s.
        long timeTicks = time.Ticks + (Math.Sign(time.Ticks) * rndTicks / 2);
        return TimeSpan.FromTicks(timeTicks - (timeTicks % rndTicks));
    }
    public static TimeSpan RoundSeconds(this TimeSpan time, double seconds = 1d) => time.Round(TimeSpan.FromSeconds(seconds));

    public static TimeSpan RoundMinutes(this TimeSpan time, double minutes = 1d) => time.Round(TimeSpan.FromMinutes(minutes));

    public static TimeSpan RoundHours(this TimeSpan time, double hours = 1d) => time.Round(TimeSpan.FromHours(hours));

    public static bool IsEqualToMilliseconds(this DateTime dt1, DateTime dt2) => (dt1.RoundToMilliseconds() == dt2.RoundToMilliseconds());

    public static bool IsEqualToSeconds(this DateTime dt1, DateTime dt2) => (dt1.RoundToSeconds() == dt2.RoundToSeconds());

    /// <summary>
    /// Equality is by rounded value, not by distance: 11:32:29 and 11:32:30 are one second apart
    /// but round to 11:32 and 11:33, so they compare unequal.
    /// </summary>
    public static bool IsEqualToMinutes(this DateTime dt1, DateTime dt2) => (dt1.RoundToMinutes() == dt2.RoundToMinutes());

    public static bool IsEqualToHours(this DateTime dt1, DateTime dt2) => (dt1.RoundToHours() == dt2.RoundToHours());

    public static bool IsEqualToDays(this DateTime dt1, DateTime dt2) => (dt1.RoundToDays() == dt2.RoundToDays());

    /// <summary>
    /// RoundToMonths adds 15 days, so Jan 16 rounds to January and Jan 17 to February, and the two
    /// are not equal.
    /// </summary>
    public static bool IsEqualToMonths(this DateTime dt1, DateTime dt2) => (dt1.RoundToMonths() == dt2.RoundToMonths());

    /// <summary>
    /// RoundToYears adds six months, so June 30 stays in its year and July 1 moves to the next.
    /// </summary>
    public static bool IsEqualToYears(this DateTime dt1, DateTime dt2) => (dt1.RoundToYears() == dt2.RoundToYears());
}
