/*
 * Three-step campaign contact form that collects a name, an email and a message one field at a
 * time, driven by previous, next and send buttons. SetState shows the active field's container and
 * the matching buttons and raises the native keyboard for that field. NextState and Send advance
 * only after ValidateState approves the current field. A successful send logs the entries, stores
 * them and today's day of year in PlayerPrefs under campaign-prefixed keys, then confirms the
 * alert. Init prefills the fields from those stored values, and the static helpers read the stored
 * day.
 */
using Syreza;
using Fenlera;
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class CampaignFormAlertView : ChoiceAlertViewNew
{
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text bodyText;

    [SerializeField]
    private Transform m_previousButton;
    [SerializeField]
    private Transform m_nextButton;
    [SerializeField]
    private Transform m_sendButton;
    [SerializeField]
    private NativeInputField m_nameNativeInputField;
    [SerializeField]
    private NativeInputField m_emailNativeInputField;
    [SerializeField]
    private NativeInputField m_messageNativeInputField;

    /// <summary>
    /// Every key starts with CampaignManager.CAMPAIGN_KEY, which keeps them grouped with the other
    /// campaign preferences.
    /// </summary>
    private static readonly string USER_NAME_KEY = CampaignManager.CAMPAIGN_KEY + "userName";
    private static readonly string USER_EMAIL_KEY = CampaignManager.CAMPAIGN_KEY + "userEmail";
    private static readonly string USER_MESSAGE_KEY = CampaignManager.CAMPAIGN_KEY + "userMessage";
    private static readonly string LAST_SUBMITTED_FORM_KEY = CampaignManager.CAMPAIGN_KEY + "lastSubmittedForm";

    private enum FormState
    {
        Name,
        Email,
        Message,
    }

    /// <summary>
    /// Serialized so the starting step can be set on the prefab; Init applies it through SetState.
    /// </summary>
    [SerializeField]
    private FormState currentState;

    //=========================================================================
    public override void Init(AlertViewData data)
    {
        base.Init(data);

        MessageChoiceAlertData messageData = data as MessageChoiceAlertData;
        if (messageData != null)
        {
            titleText.text = messageData.titleText;
            bodyText.text = messageData.bodyText;
        }

        SetState(currentState);
        // Runs after SetState, so the keyboard is already raised for the starting field when the
        // saved text is filled in.
        PrefillWithSavedUserData();
    }

    //=========================================================================
    public override void Cancel()
    {
        // Each way out of the alert (cancel, dismiss or confirm) hides the native keyboard before
        // the base class closes the view.
        Singleton<NativeKeyboardManager>.Instance.HideKeyboard();
        base.Cancel();
    }

    //=========================================================================
    public override void Dismiss()
    {
        Singleton<NativeKeyboardManager>.Instance.HideKeyboard();
        base.Dismiss();
    }

    //=========================================================================
    public override void Confirm()
    {
        Singleton<NativeKeyboardManager>.Instance.HideKeyboard();
        base.Confirm();
    }

    //=========================================================================
    public void NextState()
    {
        if (ValidateState(currentState))
        {
            // Next is shown only on the Name and Email steps, so the +1 stays inside the enum:
            // Name goes to Email and Email goes to Message.
            SetState(currentState + 1);
        }
    }

    //=========================================================================
    public void PreviousState()
    {
        // Previous is hidden on Name, so the -1 only goes from Message to Email or from Email to
        // Name.
        SetState(currentState - 1);
    }

    //=========================================================================
    public void Send()
    {
        // Only the message is checked here; name and email were already validated by NextState
        // when the player left their steps.
        if (ValidateState(FormState.Message))
        {
            // Name and email are joined with a | into one event field, leaving the second field
            // for the message.
            string nameAndEmail = m_nameNativeInputField.text + "|" + m_emailNativeInputField.text;
            Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiInteraction, CampaignManager.FormEvent, nameAndEmail, m_messageNativeInputField.text);
            SaveUserData();
            Confirm();
        }
    }

    //=========================================================================
    private void SaveUserData()
    {
        // Only the day of year is stored, with no year, so HasSubmittedFormToday compares that
        // number alone.
        PlayerPrefs.SetInt(LAST_SUBMITTED_FORM_KEY, DateTime.Now.DayOfYear);
        PlayerPrefs.SetString(USER_NAME_KEY, m_nameNativeInputField.text);
        PlayerPrefs.SetString(USER_EMAIL_KEY, m_emailNativeInputField.text);
        PlayerPrefs.SetString(USER_MESSAGE_KEY, m_messageNativeInputField.text);
    }

    //=========================================================================
    private void PrefillWithSavedUserData()
    {
        m_nameNativeInputField.text = PlayerPrefs.GetString(USER_NAME_KEY, string.Empty);
        m_emailNativeInputField.text = PlayerPrefs.GetString(USER_EMAIL_KEY, string.Empty);
        m_messageNativeInputField.text = PlayerPrefs.GetString(USER_MESSAGE_KEY, string.Empty);
    }

    //=========================================================================
    public static bool HasSubmittedFormToday()
    {
        // The -1 default can never equal DayOfYear, which runs from 1 to 366, so the result is
        // false until a submission is saved; for example, a saved 45 gives true on day 45.
        return PlayerPrefs.GetInt(LAST_SUBMITTED_FORM_KEY, -1) == DateTime.Now.DayOfYear;
    }

    //=========================================================================
    public static bool HasSubmittedFormAtLeastOnce()
    {
        // Only SaveUserData writes this key, so its presence means Send has completed at least
        // once.
        return PlayerPrefs.HasKey(LAST_SUBMITTED_FORM_KEY);
    }

    //=========================================================================
    private void SetState(FormState state)
    {
        currentState = state;
        // Exactly one field container is active: the one that matches the step.
        m_nameNativeInputField.transform.parent.gameObject.CustomActivate(state == FormState.Name);
        m_emailNativeInputField.transform.parent.gameObject.CustomActivate(state == FormState.Email);
        m_messageNativeInputField.transform.parent.gameObject.CustomActivate(state == FormState.Message);

        // Send replaces Next on the last step, and the keyboard is reopened for the newly shown
        // field.
        switch (state)
        {
            case FormState.Name:
                m_previousButton.gameObject.CustomActivate(false);
                m_nextButton.gameObject.CustomActivate(true);
                m_sendButton.gameObject.CustomActivate(false);
                Singleton<NativeKeyboardManager>.Instance.ShowKeyboard(m_nameNativeInputField);
                break;
            case FormState.Email:
                m_previousButton.gameObject.CustomActivate(true);
                m_nextButton.gameObject.CustomActivate(true);
                m_sendButton.gameObject.CustomActivate(false);
                Singleton<NativeKeyboardManager>.Instance.ShowKeyboard(m_emailNativeInputField);
                break;
            case FormState.Message:
                m_previousButton.gameObject.CustomActivate(true);
                m_nextButton.gameObject.CustomActivate(false);
                m_sendButton.gameObject.CustomActivate(true);
                Singleton<NativeKeyboardManager>.Instance.ShowKeyboard(m_messageNativeInputField);
                break;
        }
    }

    //=========================================================================
    private bool ValidateState(FormState state)
    {
        // Stays false for any value outside the three steps.
        bool isValid = false;

        switch (state)
        {
            case FormState.Name:
                isValid = !m_nameNativeInputField.text.IsNullOrEmpty();
                // Each case marks its field as valid or invalid so the view can flag a bad entry,
                // then returns the same result.
                m_nameNativeInputField.SetAsValid(isValid);
                break;
            case FormState.Email:
                isValid = !m_emailNativeInputField.text.IsNullOrEmpty()
                    && Regex.IsMatch(m_emailNativeInputField.text, @"^([a-zA-Z0-9_'+*$%\^&!\.\-])+\@(([a-zA-Z0-9\-])+\.)+([a-zA-Z0-9:]{2,4})+$");

                m_emailNativeInputField.SetAsValid(isValid);
                break;
            case FormState.Message:
                isValid = !m_messageNativeInputField.text.IsNullOrEmpty();
                m_messageNativeInputField.SetAsValid(isValid);
                break;
        }

        return isValid;
    }
}
