/*
 * Shows a countdown to an offer's end date, refreshed once a second by a coroutine, and raises
 * OnOfferEnd when the time runs out. Either Init sets the end date once. The coroutine runs only
 * while the object is active and initialised: it restarts on enable and stops on disable. After
 * expiry the controller returns to the uninitialised state, so it can be given a new end date.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TimedOfferController : MonoBehaviour
{
    public event Action OnOfferEnd;

    [SerializeField]
    private Text timeRemainingText;

    private DateTime offerEndDate;
    private Coroutine checkExpirationCoroutine;
    private bool initialized = false;
    private Localization localization;

    public void Init(TimerConfig timerConfig)
    {
        // A second Init is ignored with a warning until the countdown has expired.
        if (initialized)
        {
            Debug.LogWarning("TimedOffer is initialized already");
            return;
        }

        offerEndDate = timerConfig.GetEndDate();
        initialized = true;
        StartCheckExpiration();
    }

    public void Init(DateTime endDate)
    {
        if (initialized)
        {
            Debug.LogWarning("TimedOffer is initialized already");
            return;
        }

        offerEndDate = endDate;
        initialized = true;
        StartCheckExpiration();
    }


    private void OnEnable()
    {
        // CheckExpiration reads this field, so it is fetched on the first enable, before any
        // countdown can start.
        if (localization == null)
        {
            localization = Fenlera.Singleton<Localization>.Instance;
        }
        StartCheckExpiration();
    }

    private void OnDisable()
    {
        StopCheckExpiration();
    }

    private void StartCheckExpiration()
    {
        // Stopping first keeps at most one countdown running when both Init and OnEnable start
        // one.
        StopCheckExpiration();
        if (gameObject.activeInHierarchy && initialized)
        {
            checkExpirationCoroutine = StartCoroutine(CheckExpiration());
        }
    }

    private void StopCheckExpiration()
    {
        if (checkExpirationCoroutine != null)
        {
            StopCoroutine(checkExpirationCoroutine);
            checkExpirationCoroutine = null;
        }
    }

    private IEnumerator CheckExpiration()
    {
        var now = DateTime.Now;
        TimeSpan remaining = TimeSpan.Zero;
        bool isOver = false;
        string timeText = string.Empty;
        string unitText = string.Empty;
        string prefixText = string.Empty;
        while (!isOver)
        {
            prefixText = localization.GetUpperCaseString("ends_in");
            
            now = DateTime.Now;
            remaining = offerEndDate - now;
            isOver = remaining <= TimeSpan.Zero;
            if (!isOver)
            {
                // The largest fitting unit is shown. For example, 2 days 3 hours is 51 hours,
                // which is over 24, so the text shows floor(2.125) = 2 with the plural day key.
                if (remaining.TotalHours > 24)
                {
                    var days = Mathf.FloorToInt((float) remaining.TotalDays);
                    unitText = localization.GetUpperCaseString(days > 1 ? "full_days" : "full_day");
                    timeText = days.ToString();
                }
                else if (remaining.Hours > 0)
                {
                    // Under a day, whole hours are shown. For example, 5 hours 30 minutes shows 5
                    // with the plural hour key.
                    var hours = Mathf.FloorToInt((float) remaining.TotalHours);
                    unitText = localization.GetUpperCaseString(hours > 1 ? "full_hours" : "full_hour");
                    timeText = hours.ToString();
                }
                else if (remaining.Minutes > 0)
                {
                    var minutes = Mathf.FloorToInt((float) remaining.TotalMinutes);
                    unitText = localization.GetUpperCaseString(minutes > 1 ? "full_minutes" : "full_minute");
                    timeText = minutes.ToString();
                }
                else
                {
                    // Below one minute, the seconds component is shown. For example, 45 seconds
                    // left shows 45, and exactly 1 second uses the singular key.
                    var seconds = remaining.Seconds;
                    unitText = localization.GetUpperCaseString(seconds > 1 ? "full_seconds" : "full_second");
                    timeText = seconds.ToString();
                }
                
                timeRemainingText.text = string.Format("{0}\n{1} {2}", prefixText, timeText, unitText);
            }
            else
            {
                timeRemainingText.text = localization.GetUpperCaseString("offer_sale_over");
            }

            yield return new WaitForSeconds(1f);
        }

        // Clearing initialized allows a fresh Init. OnOfferEnd is raised after this, so a handler
        // can start a new countdown at once.
        initialized = false;

        if (OnOfferEnd != null)
        {
            OnOfferEnd();
        }
    }
}
