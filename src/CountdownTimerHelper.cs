using System;
using UniRx;
using UnityEngine;

public class CountdownTimerHelper
{
    public static IObservable<long> TimerFromDateTime(DateTime dueTime)
    {
        Debug.Log("[Countdown] Scheduling timer for " + dueTime);

        // The remaining time is cut to whole seconds; if the due time passed a second or more
        // ago, Take gets zero and the sequence emits nothing.
        int totalSeconds = (int)(dueTime - DateTime.Now).TotalSeconds;
        // Ticks once a second, starting after one second, counting down from totalSeconds to 0;
        // for example, 3 gives 3, 2, 1, 0.
        return Observable
            .Timer(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1))
            .Select(x => (totalSeconds - x))
            .Take(Mathf.Max(0, totalSeconds + 1));
    }

}
