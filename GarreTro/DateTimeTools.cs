/*
 * Formats a TimeSpan as an elapsed time and a DateTime as a date and/or time in 24-hour or 12-hour
 * style. Both ToString overloads fill a private TimeStruct with integer fields, then pick a format
 * string by the enum value; an unrecognized value yields an empty string.
 */
namespace GarreTro;

public static class DateTimeTools
{
    public static string ToString(this TimeSpan duration, TimeFmt fmt, bool absoluteDuration = false)
    {
        // round off
        TimeSpan offset;
        // The offset is added before the span is split into fields, which turns their truncation
        // into rounding at the shown precision. In hms, 1:59.6 becomes 2:00.1 and prints
        // "0:02:00"; in hm, 59:30 prints "1:00".
        switch (fmt)
        {
            default:
            case TimeFmt.hmsi:
                offset = TimeSpan.Zero;
                break;
            case TimeFmt.hms:
                offset = TimeSpan.FromMilliseconds(500);    // half a second or more rounds up
                break;
            case TimeFmt.hm:
                offset = TimeSpan.FromSeconds(30);          // half a minute rounds up
                break;
        }

        var time = new TimeStruct(duration, offset, absoluteDuration);

        switch (fmt)
        {
            case TimeFmt.hmsi:
                // Hours are not padded and include whole days, so 1 day 2 hours prints as
                // "26:00:00.000".
                return $"{time.signStr}{time.hours}:{time.minutes:D2}:{time.seconds:D2}.{time.milliseconds:D3}";
            case TimeFmt.hms:
                return $"{time.signStr}{time.hours}:{time.minutes:D2}:{time.seconds:D2}";
            case TimeFmt.hm:
                return $"{time.signStr}{time.hours}:{time.minutes:D2}";
            default:
                return "";
        }
    }

    public static string ToString(this DateTime date, DateFmt fmt, bool use24HourClock)
    {
        var time = new TimeStruct(date, use24HourClock);
        switch (fmt)
        {
            case DateFmt.YMDhmsi:
                return $"{time.year:D4}-{time.month:D2}-{time.day:D2} {time.hours}:{time.minutes:D2}:{time.seconds:D2}.{time.milliseconds:D3}{time.ampm}";
            case DateFmt.YMDhms:
                return $"{time.year:D4}-{time.month:D2}-{time.day:D2} {time.hours}:{time.minutes:D2}:{time.seconds:D2}{time.ampm}";
            case DateFmt.YMDhm:
                return $"{time.year:D4}-{time.month:D2}-{time.day:D2} {time.hours}:{time.minutes:D2}{time.ampm}";
            case DateFmt.YMDh:
                return $"{time.year:D4}-{time.month:D2}-{time.day:D2} {time.hours}{time.ampm}";
            case DateFmt.YMD:
                // YMD has no time part, so ampm is left out even on the 12-hour clock.
                return $"{time.year:D4}-{time.month:D2}-{time.day:D2}";
            case DateFmt.hmsi:
                return $"{time.hours}:{time.minutes:D2}:{time.seconds:D2}.{time.milliseconds:D3}{time.ampm}";
            case DateFmt.hms:
                return $"{time.hours}:{time.minutes:D2}:{time.seconds:D2}{time.ampm}";
            case DateFmt.hm:
                return $"{time.hours}:{time.minutes:D2}{time.ampm}";
            default:
                return "";
        }
    }

    private struct TimeStruct
    {
        public int year, month, day;
        public int hours, minutes, seconds, milliseconds;
        public bool isPM;
        public string ampm;
        public bool isNegative;
        public string signStr;

        public TimeStruct(TimeSpan duration, TimeSpan offset, bool absoluteDuration)
        {
            // The magnitude is taken first so the rounding offset always moves away from zero. The
            // sign comes back only as a "-" prefix, which absoluteDuration drops.
            var d = duration.Duration();

            isNegative = duration != d;
            signStr = isNegative && !absoluteDuration ? "-" : "";

            duration = d + offset;

            // Date fields are zero and spans never get an AM/PM suffix.
            year = month = day = 0;
            hours = duration.Days * 24 + duration.Hours;
            minutes = duration.Minutes;
            seconds = duration.Seconds;
            milliseconds = duration.Milliseconds;
            isPM = false;
            ampm = "";
        }

        public TimeStruct(DateTime date, bool use24HourClock)
        {
            year = date.Year;
            month = date.Month;
            day = date.Day;
            hours = date.TimeOfDay.Hours;
            minutes = date.TimeOfDay.Minutes;
            seconds = date.TimeOfDay.Seconds;
            milliseconds = date.TimeOfDay.Milliseconds;

            // isPM must be read before the 12-hour conversion below; otherwise 13:00 would already
            // be 1 and the afternoon flag would be lost.
            isPM = hours >= 12;
            ampm = use24HourClock ? "" : isPM ? " PM" : " AM";
            isNegative = false;
            signStr = "";

            // Hour 0 becomes 12 (00:30 prints "12:30 AM"), 12 stays "12 PM", and 13–23 become
            // 1–11.
            if (!use24HourClock)
            {
                if (hours == 0)
                    hours = 12;
                else if (hours > 12)
                    hours = hours - 12;
            }
        }
    }
}
