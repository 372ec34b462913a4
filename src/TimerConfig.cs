/*
 * Holds a server-defined start and end time and compares the current local time against both, each
 * shifted by the offset from GetUtcOffset.
 */
using Fenlera;
using System;

/// <summary>
/// model to store the information about a timer, as defined in server
/// </summary>
[Serializable]
public class TimerConfig {
    public DateTime StartDate;
    public DateTime EndDate;

    public DateTime GetStartDate() {
        TimeSpan startDateOffset = StartDate.GetUtcOffset();
        // E.g. with an offset of two hours, a stored 10:00 becomes 12:00.
        DateTime correctStartDate = StartDate.Add(startDateOffset);
        return correctStartDate;
    }

    public DateTime GetEndDate() {
        TimeSpan endDateOffset = EndDate.GetUtcOffset();
        DateTime correctEndDate = EndDate.Add(endDateOffset);
        return correctEndDate;
    }

    public bool IsActive() {
        // The start time counts as started, and the end time does not yet count as expired, so at
        // exactly the end time the timer is still active.
        return HasStarted() && !HasExpired();
    }

    public bool HasExpired() {
        return DateTime.Now > GetEndDate();
    }

    public bool HasStarted() {
        return DateTime.Now >= GetStartDate();
    }

    public override string ToString() {
        return string.Format("[TimerConfig] StartDate: {0} EndDate: {1} IsExpired: {2}",
            GetStartDate(),
            GetEndDate(),
            HasExpired().ToString());
    }
}
