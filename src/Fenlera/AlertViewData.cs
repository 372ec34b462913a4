using System;

namespace Fenlera
{
    /// <summary>
    /// What an alert shows; subclasses carry the texts of their alert views.
    /// </summary>
    public class AlertViewData
    {
    }

    /// <summary>
    /// Data of an alert with a confirm and a cancel choice. OnConfirm or OnCancel runs on the
    /// choice, and OnHidden once the alert is gone, whichever way it closed.
    /// </summary>
    public class ChoiceAlertData : AlertViewData
    {
        public Action OnConfirm;
        public Action OnCancel;
        public Action OnHidden;
    }
}
