namespace GarreTro;

/// <summary>
/// Raised by a schedule when it fires; returns false when the firing failed.
/// </summary>
public interface ISchEvent
{
    bool Trigger(Schedule schedule, ref bool retryRequired, ref TimeSpan skipRetryBy);
}
