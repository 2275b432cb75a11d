namespace GarreTro;

/// <summary>
/// What the Scheduler's timer calls on each schedule.
/// </summary>
public interface ISchedulerFire
{
    bool Match(DateTime now);
    bool MatchRetry(DateTime now);
    void ResetRetries();
    bool IsInRetry();
    bool Fire(DateTime now, bool reset, bool forced);
}
