/*
 * One bit per weekday from Sunday, so several days combine by OR.
 */
namespace GarreTro;

[Flags]
public enum SchedDays
{
    None = 0,
    Sunday = 1 << 0,
    Monday = 1 << 1,
    Tuesday = 1 << 2,
    Wednesday = 1 << 3,
    Thursday = 1 << 4,
    Friday = 1 << 5,
    Saturday = 1 << 6,
}
