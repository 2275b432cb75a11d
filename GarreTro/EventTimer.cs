/*
 * Measures wall-clock time from construction to Stop and formats spans as hours:minutes:seconds
 * with optional milliseconds. The instance formatters pass Duration to the static ones, and the
 * trimmed form is the padded form with its spaces removed. Until Stop runs, EndTime keeps its
 * construction value, so Duration stays near zero.
 */
using System;

namespace GarreTro
{
    public class EventTimer
    {
        public DateTime StartTime { get; } = DateTime.Now;
        public DateTime EndTime { get; private set; } = DateTime.Now;
        public bool Running { get; private set; } = true;

        public TimeSpan Duration => EndTime - StartTime;
        public string DurationStr => GetDurationTrim(Duration, false, true);
        public void Stop()
        {
            EndTime = DateTime.Now;
            Running = false;
        }
        public string GetDurationTrim(bool blankZero, bool incMsecs) =>
            GetDurationTrim(Duration, blankZero, incMsecs);
        public string GetDurationPadded(bool blankZero, bool incMsecs) =>
            GetDurationPadded(Duration, blankZero, incMsecs);
        public static string GetDurationTrim(TimeSpan duration, bool blankZero, bool incMsecs) =>
            GetDurationPadded(duration, blankZero, incMsecs).Trim();
        public static string GetDurationPadded(TimeSpan duration, bool blankZero, bool incMsecs)
        {
            string result;

            // With blankZero, a duration under one second gives a blank as wide as the formatted
            // text: 9 characters, or 13 with milliseconds.
            if (!blankZero || duration.TotalSeconds >= 1)
            {
                // Whole days fold into the hour count, and hours take at least three characters,
                // so 1 day 2 hours 5 minutes 9 seconds gives " 26:05:09".
                int hh = (duration.Days * 24) + duration.Hours;
                // Minutes and seconds are made positive, so a negative span shows its minus sign
                // in the hour field only.
                int mm = Math.Abs(duration.Minutes);
                int ss = Math.Abs(duration.Seconds);

                result = $"{hh.ToString("0").PadLeft(3)}:{mm.ToString("00")}:{ss.ToString("00")}";
                if (incMsecs)
                {
                    int sss = Math.Abs(duration.Milliseconds);

                    result += "." + sss.ToString("000");
                }
            }
            else
                result = "".PadLeft(incMsecs ? 13 : 9);

            return result;
        }
    }
}
