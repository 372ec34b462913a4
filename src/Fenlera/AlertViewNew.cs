using System;
using UnityEngine;

namespace Fenlera
{
    /// <summary>
    /// An alert made from a prefab by AlertViewManagerNew. Dismiss closes it.
    /// </summary>
    public class AlertViewNew : MonoBehaviour
    {
        protected AlertViewData m_data;

        /// <summary>
        /// Set by the manager; called once the alert is closed.
        /// </summary>
        internal Action<AlertViewNew> Closed;

        public virtual void Init(AlertViewData data)
        {
            m_data = data;
        }

        public virtual void Dismiss()
        {
            Close();
        }

        protected void Close()
        {
            Action<AlertViewNew> closed = Closed;
            Closed = null;
            if (closed != null)
            {
                closed(this);
            }
        }

        /// <summary>
        /// Runs after the alert is gone.
        /// </summary>
        internal virtual void OnGone()
        {
        }
    }

    /// <summary>
    /// An alert with a confirm and a cancel choice; each runs its callback, then the alert closes
    /// and OnHidden runs once it is gone.
    /// </summary>
    public class ChoiceAlertViewNew : AlertViewNew
    {
        public virtual void Confirm()
        {
            ChoiceAlertData data = m_data as ChoiceAlertData;
            if (data != null && data.OnConfirm != null)
            {
                data.OnConfirm();
            }
            Close();
        }

        public virtual void Cancel()
        {
            ChoiceAlertData data = m_data as ChoiceAlertData;
            if (data != null && data.OnCancel != null)
            {
                data.OnCancel();
            }
            Close();
        }

        internal override void OnGone()
        {
            ChoiceAlertData data = m_data as ChoiceAlertData;
            if (data != null && data.OnHidden != null)
            {
                data.OnHidden();
            }
        }
    }
}
