/*
 * Campaign "come back" alert that fills its texts from CampaignComeBackData, offers follow and
 * share buttons and a newsletter email field, and logs each interaction under
 * CampaignManager.ComeBackAlertEvent. The email field's container is hidden on enable, shown by
 * NewsletterSignUp, and hidden again after an empty entry or a valid send. The Twitter share row
 * appears only while Twitter is available and CanReceiveShareBonus holds. A successful share can
 * grant the stamp reward, records the share for today and hides the row.
 */
using Syreza;
using Fenlera;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class CampaignComeBackAlertView : ChoiceAlertViewNew
{
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text bodyText;
    [SerializeField]
    private Text m_followText;
    [SerializeField]
    private Text m_shareText;
    [SerializeField]
    private Text m_shareButtonText;
    [SerializeField]
    private GameObject m_twitterShareButton;
    [SerializeField]
    private InputField m_emailInput;

    //=========================================================================
    private void Start()
    {
    }

    //=========================================================================
    private void OnEnable()
    {
        // Reset on every enable, so the email field stays closed until the newsletter button is
        // pressed again.
        m_emailInput.transform.parent.gameObject.SetActive(false);
    }

    //=========================================================================
    public void OnEmailInputDone()
    {
        // Runs when editing ends: an empty field collapses the input, while a non-empty one stays
        // open so the player can still press send; both outcomes are logged.
        if (m_emailInput.text.IsNullOrEmpty())
        {
            Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiInteraction, CampaignManager.ComeBackAlertEvent, "NewsletterDone", "Empty email");
            m_emailInput.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiInteraction, CampaignManager.ComeBackAlertEvent, "NewsletterDone", m_emailInput.text);
        }
    }

    //=========================================================================
    public void OnEmailInputSend()
    {
        bool hasEmail = !m_emailInput.text.IsNullOrEmpty();
        // A valid address needs a local part, an @, at least one dotted domain label and a final
        // suffix; an empty field fails without running the regex.
        bool isValidEmail = hasEmail && Regex.IsMatch(m_emailInput.text, @"^([a-zA-Z0-9_'+*$%\^&!\.\-])+\@(([a-zA-Z0-9\-])+\.)+([a-zA-Z0-9:]{2,4})+$");
        SnackbarData snackBarData = new SnackbarData();
        // Only a valid address closes the input; on failure it stays open and an error snackbar is
        // shown so the player can correct it.
        if (isValidEmail)
        {
            m_emailInput.transform.parent.gameObject.SetActive(false);
            snackBarData.message = Singleton<Localization>.Instance.GetUpperCaseString("news_over_email");
            snackBarData.type = SnackbarType.Info;

            Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiInteraction, CampaignManager.ComeBackAlertEvent, "NewsletterSend", m_emailInput.text);
        }
        else
        {
            snackBarData.message = Singleton<Localization>.Instance.GetString("invalid_email");
            snackBarData.type = SnackbarType.Error;

            Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiInteraction, CampaignManager.ComeBackAlertEvent, "NewsletterSend", "Invalid email");
        }

        Singleton<SnackbarManager>.Instance.Show(snackBarData);
    }

    //=========================================================================
    public override void Init(AlertViewData data)
    {
        base.Init(data);

        // Data of another type leaves the texts unchanged, but the button visibility below is
        // still refreshed.
        CampaignComeBackData comeBackData = data as CampaignComeBackData;
        if (comeBackData != null)
        {
            titleText.text = comeBackData.titleText;
            bodyText.text = comeBackData.bodyText;
            m_followText.text = comeBackData.FollowText;
            m_shareText.text = comeBackData.ShareText;
            m_shareButtonText.text = comeBackData.ShareButtonText;
        }

        m_twitterShareButton.SetActive(IsTwitterAvailable);
        // The row holding the share text is the bonus offer, so it is hidden when Twitter is
        // missing or no bonus can be earned.
        m_shareText.transform.parent.gameObject.SetActive(IsTwitterAvailable && CanReceiveShareBonus);
    }

    //=========================================================================
    public void NewsletterSignUp()
    {
        Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiInteraction, CampaignManager.ComeBackAlertEvent, "NewsletterButton", "click");
        m_emailInput.transform.parent.gameObject.SetActive(true);
        // Focuses the field right after showing it so typing can begin at once.
        m_emailInput.ActivateInputField();
    }

    //=========================================================================
    public void OpenFacebookPage()
    {
        Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiInteraction, CampaignManager.ComeBackAlertEvent, "FacebookFollowButton", "click");
        SocialManager.OpenFacebookPage();
    }

    //=========================================================================
    public void OpenTwitterPage()
    {
        Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiInteraction, CampaignManager.ComeBackAlertEvent, "TwitterFollowButton", "click");
        SocialManager.OpenTwitterPage();
    }

    //=========================================================================
    public void ShareOnTwitter()
    {
        Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiInteraction, CampaignManager.ComeBackAlertEvent, "TwitterShareButton", "click");

        CampaignManager campaign = Singleton<CampaignManager>.Instance;
        // The tweet text and reward are read before sharing, so the callback uses the values from
        // the moment of the click.
        string tweet = campaign.GetLocalizedString("campaign_twitter_share", false);
        int reward = campaign.GetShareReward();
        Singleton<SocialManager>.Instance.TwitterShare(tweet, (success) =>
        {
            if (success)
            {
                // Evaluated when the share callback runs, not at click time, so the reward is
                // skipped if a share today or the stamp cap has been registered in the meantime.
                if (CanReceiveShareBonus)
                {
                    SnackbarHelper.ShowNewCollectablesEarned(reward);
                    Singleton<ChallengeManager>.Instance.AddStamps(reward);
                }

                // Recorded on every successful share, whether or not a bonus was paid.
                campaign.SetSharedToday();
                m_shareText.transform.parent.gameObject.SetActive(false);
            }
        }, null, null);
    }

    //=========================================================================
    private bool IsTwitterAvailable
    {
        get
        {
            return Singleton<SocialManager>.Instance.IsTwitterAvailable();
        }
    }

    //=========================================================================
    private bool CanReceiveShareBonus
    {
        get
        {
            // True only when no share is recorded for today and the stamp cap has not been
            // reached.
            return !Singleton<CampaignManager>.Instance.HasSharedToday() && !Singleton<ChallengeManager>.Instance.HasReachedStampsCap();
        }
    }
}

//=============================================================================
public class CampaignComeBackData : MessageChoiceAlertData
{
    /// <summary>
    /// Extra texts that Init copies into the follow, share and share-button labels.
    /// </summary>
    public string FollowText { get; set; }
    public string ShareText { get; set; }
    public string ShareButtonText { get; set; }
}
