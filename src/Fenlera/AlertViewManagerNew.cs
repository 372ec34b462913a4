using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenlera
{
    /// <summary>
    /// Shows one alert at a time, made from its prefab under this object; further alerts wait in
    /// a queue. ShowFirst puts an alert at the front of the queue.
    /// </summary>
    public class AlertViewManagerNew : Singleton<AlertViewManagerNew>
    {
        private class PendingAlert
        {
            public AlertViewNew Prefab;
            public AlertViewData Data;
        }

        private readonly List<PendingAlert> m_queue = new List<PendingAlert>();

        public event Action OnAlertWillShow;
        public event Action<AlertViewNew> OnAlertWillHide;

        public AlertViewNew CurrentAlert { get; private set; }

        public bool IsShowingAlert
        {
            get { return CurrentAlert != null; }
        }

        public void Show(AlertViewNew prefab, AlertViewData data)
        {
            m_queue.Add(new PendingAlert { Prefab = prefab, Data = data });
            ShowNext();
        }

        public void ShowFirst(AlertViewNew prefab, AlertViewData data)
        {
            // Does not replace an alert already showing; this one is the next to show after it.
            m_queue.Insert(0, new PendingAlert { Prefab = prefab, Data = data });
            ShowNext();
        }

        public void DismissCurrentAlert()
        {
            if (IsShowingAlert)
            {
                CurrentAlert.Dismiss();
            }
        }

        private void ShowNext()
        {
            // Only one alert at a time; queued ones wait for OnAlertClosed.
            if (IsShowingAlert || m_queue.Count == 0)
            {
                return;
            }
            PendingAlert next = m_queue[0];
            m_queue.RemoveAt(0);

            GameObject instance = next.Prefab.gameObject.InstantiateUnderWithIdentityTransforms(transform);
            AlertViewNew alert = instance.GetComponent<AlertViewNew>();
            alert.Closed = OnAlertClosed;
            // Set before Init and the event, so a Show from either of them only queues.
            CurrentAlert = alert;
            alert.Init(next.Data);
            instance.SetActive(true);
            Debug.Log("Alert shown: " + next.Prefab.name);
            if (OnAlertWillShow != null)
            {
                OnAlertWillShow();
            }
        }

        private void OnAlertClosed(AlertViewNew alert)
        {
            if (OnAlertWillHide != null)
            {
                OnAlertWillHide(alert);
            }
            // Deactivated first because Destroy takes effect only at the end of the frame.
            alert.gameObject.SetActive(false);
            Destroy(alert.gameObject);
            // Cleared before OnGone so an alert shown from OnHidden appears at once; ShowNext then
            // finds it showing and returns.
            CurrentAlert = null;
            alert.OnGone();
            ShowNext();
        }
    }
}
