/*
 * Campaign entry button whose text, click handler and visibility follow a State chosen by
 * SetState. Show and Hide scale it in and out with tweens and log GuiShown and GuiLeft events. Its
 * particle effect stops whenever an alert or modal is about to show. The effect restarts, and the
 * stamp counter is refreshed, when an alert or modal is about to hide. Start subscribes to those
 * alert and navigation events, and OnDestroy removes them along with the button listeners.
 */
using DG.Tweening;
using Fenlera;
using System;
using UnityEngine;
using UnityEngine.UI;

public class CampaignMainButton : CustomActivator
{
    public enum State
    {
        ComeBack,
        Loading,
        Timer,
        Disabled,
        Collect,
    }

    [SerializeField]
    private Material m_particleSystemMaterial;
    [SerializeField]
    private ParticleSystem m_particleSystem;
    [SerializeField]
    private Text m_titleText;
    [SerializeField]
    private Text m_descriptionText;
    [SerializeField]
    private Button m_button;
    [SerializeField]
    private ThemedGroup m_buttonThemedGroup;
    [SerializeField]
    private CollectableTextController m_collectableTextController;

    /// <summary>
    /// Starts as Loading until SetState is called.
    /// </summary>
    private State m_state = State.Loading;

    //=========================================================================
    private void Start()
    {
        m_particleSystem.GetComponent<Renderer>().material = m_particleSystemMaterial;

        Singleton<AlertViewManagerNew>.Instance.OnAlertWillHide += OnAlertWillHide;
        Singleton<AlertViewManagerNew>.Instance.OnAlertWillShow += OnAlertWillShow;
        Singleton<NavigationManager>.Instance.OnModalWillHide += OnModalWillHide;
        Singleton<NavigationManager>.Instance.OnModalWillShow += OnModalWillShow;
    }

    //=========================================================================
    private void OnDestroy()
    {
        m_button.onClick.RemoveAllListeners();
        // Each singleton is null-checked before unsubscribing, since it may already be gone when
        // this object is destroyed.
        if (Singleton<NavigationManager>.Instance != null)
        {
            Singleton<NavigationManager>.Instance.OnModalWillHide -= OnModalWillHide;
            Singleton<NavigationManager>.Instance.OnModalWillShow -= OnModalWillShow;
        }
        if (Singleton<AlertViewManagerNew>.Instance != null)
        {
            Singleton<AlertViewManagerNew>.Instance.OnAlertWillHide -= OnAlertWillHide;
            Singleton<AlertViewManagerNew>.Instance.OnAlertWillShow -= OnAlertWillShow;
        }
    }

    //=========================================================================
    private void OnModalWillShow(ViewController view)
    {
        m_particleSystem.Stop();
    }

    //=========================================================================
    private void OnModalWillHide(ViewController view)
    {
        m_particleSystem.Play();
        // Stamps may have changed while the modal was open, so the counter is refreshed as the
        // button becomes visible again.
        m_collectableTextController.UpdateStampsFromProgress();
    }

    //=========================================================================
    private void OnAlertWillShow()
    {
        m_particleSystem.Stop();
    }

    //=========================================================================
    private void OnAlertWillHide(AlertViewNew view)
    {
        m_particleSystem.Play();
        m_collectableTextController.UpdateStampsFromProgress();
    }

    //=========================================================================
    public override void Show(float? delay, Action callback)
    {
        m_particleSystem.Play();
        m_collectableTextController.UpdateStampsFromProgress();
        // Only an object not yet active in the hierarchy gets the pop-in and the GuiShown event;
        // an already active button just runs the callback at once.
        if (!gameObject.activeInHierarchy)
        {
            Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiShown, CampaignManager.MainButtonEvent, string.Empty, string.Empty);
            // Kills any running tween on this transform, such as a pending Hide, so it cannot
            // fight the new scale-in or deactivate the object afterwards.
            DOTween.Kill(transform, false);
            transform.localScale = Vector3.zero;
            transform.DOScale(Vector3.one, 0.5f)
                .SetEase(Ease.OutBack)
                .OnComplete(() =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                });
        }
        else if (callback != null)
        {
            callback();
        }
    }

    //=========================================================================
    public override void Hide(float? delay, Action callback)
    {
        Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiLeft, CampaignManager.MainButtonEvent, string.Empty, string.Empty);

        m_particleSystem.Stop();
        // Stops a running Show tween, so the button shrinks from its current scale and the
        // deactivation below happens last.
        DOTween.Kill(transform, false);
        transform.DOScale(0f, 0.3f)
            .SetEase(Ease.InExpo)
            .OnComplete(() =>
            {
                // The object is deactivated only once the shrink finishes, and then the callback
                // runs.
                this.gameObject.SetActive(false);

                if (callback != null)
                {
                    callback();
                }
            });
    }

    //=========================================================================
    public void SetState(State state)
    {
        CampaignManager campaign = Singleton<CampaignManager>.Instance;
        m_state = state;
        // Listeners are cleared first so each state leaves at most one click handler; Loading and
        // Disabled leave none.
        m_button.onClick.RemoveAllListeners();
        // The theme is applied on every state change, before the platform branch.
        m_buttonThemedGroup.ApplyTheme(campaign.CampaignTheme());

        // On WebGL the button is shown for every state except Disabled, is never clickable, and
        // says the campaign is available on mobile only.
        if (AppUtils.Platform == RuntimePlatform.WebGLPlayer)
        {
            m_button.interactable = false;
            this.gameObject.CustomActivate(state != State.Disabled);
            m_titleText.text = campaign.GetLocalizedString("campaign_button_title", true);
            m_descriptionText.text = Singleton<Localization>.Instance.GetUpperCaseString("available_mobile_only");
        }
        else
        {
            switch (m_state)
            {
                case State.ComeBack:
                    m_button.interactable = true;
                    m_button.onClick.AddListener(campaign.ComeBackClick);
                    this.gameObject.CustomActivate(true);
                    m_titleText.text = campaign.GetLocalizedString("campaign_button_title", true);
                    m_descriptionText.text = campaign.GetLocalizedString("campaign_come_back_alert_title", true);
                    break;

                case State.Loading:
                    m_button.interactable = false;
                    this.gameObject.CustomActivate(true);
                    m_titleText.text = campaign.GetLocalizedString("notification_new_challenge_available_title", true);
                    m_descriptionText.text = Singleton<Localization>.Instance.GetUpperCaseString("challenge_loading_levels");
                    break;

                case State.Timer:
                    TimeSpan timeSpan = Singleton<ChallengeManager>.Instance.GetTimeUntilNextChallenge();
                    // Whole days are folded into hours and minutes are dropped; for example, 1 day
                    // 5 h 40 min shows as 29.
                    int hours = timeSpan.Days * 24 + timeSpan.Hours;

                    m_button.interactable = true;
                    m_button.onClick.AddListener(campaign.PlayGameClick);
                    this.gameObject.CustomActivate(true);
                    m_titleText.text = campaign.GetLocalizedString("campaign_button_title", true);
                    m_descriptionText.text = string.Format(campaign.GetLocalizedString("campaign_button_tagline_hours", true), hours);
                    break;

                case State.Disabled:
                    // Disabled only hides the object; the labels keep their previous text.
                    this.gameObject.CustomActivate(false);
                    break;

                case State.Collect:
                    m_button.interactable = true;
                    this.gameObject.CustomActivate(true);
                    m_titleText.text = campaign.GetLocalizedString("campaign_button_title", true);
                    m_descriptionText.text = campaign.GetLocalizedString("campaign_button_collect", true);
                    m_button.onClick.AddListener(campaign.CollectClick);
                    break;
            }
        }
    }
}
