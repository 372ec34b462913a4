/*
 * Drives the end-of-game screen. It stores its ViewController in a static field so the static Open
 * can push it onto navigation. Before the screen shows, it hides the back button and clears the
 * Twitter bonus text when Twitter is unavailable; once shown, it plays both particle systems. A
 * successful Twitter share marks the player as having shared, which doubles the hints granted when
 * the player presses Start Over.
 */
using Syreza;
using Fenlera;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using DavinciConnector;

public class GameCompletedView : MonoBehaviour
{
    /// <summary>
    /// Static, so Open works only after some instance has run Awake, and the most recently awakened
    /// instance is the one pushed.
    /// </summary>
    private static ViewController viewController;

    [SerializeField]
    private Text bonusMessageLabel;
    [SerializeField]
    private ParticleSystem starsParticles;
    [SerializeField]
    private ParticleSystem confettiParticles;

    private bool userShared = false;

    private void Awake()
    {
        viewController = GetComponent<ViewController>();
    }

    void Start()
    {
        viewController.OnShown += OnShown;
        viewController.OnWillShow += OnWillShow;
    }

    private void OnWillShow()
    {
		GameObject backButton = GameObject.Find("BackButton");
		backButton.CustomActivate(false);
        if (!Singleton<SocialManager>.Instance.IsTwitterAvailable()) {
            // Might have injected a localizer.
            LocalizedString stringLocalizer = bonusMessageLabel.GetComponent<LocalizedString>();
            if (stringLocalizer != null) {
                Destroy(stringLocalizer);
            }

            bonusMessageLabel.text = string.Empty;
        }
    }

    private void OnShown()
    {
        starsParticles.Play();
        confettiParticles.Play();
    }

    public static void Open()
    {
        Singleton<NavigationManager>.Instance.Push(viewController);
    }

    public void ShareOnTwitter()
    {
        int count = Singleton<LevelManager>.Instance.GetSolvedByForLastPackLastLevel();
        string msg = Singleton<Localization>.Instance.GetString("end_game_share_message_twitter");
        // Any {0} placeholder in the localized text receives the solved-by count for the last
        // level of the last pack.
        msg = string.Format(msg, count);
        Debug.Log(">>>>>> message " + msg);
        Singleton<SocialManager>.Instance.TwitterShare(msg, (bool success) => {
            if (success)
            {
                // userShared is never reset in this class, so it stays true for the rest of this
                // component's lifetime.
                userShared = true;
            }
        });
    }

    public void StartOverButton()
    {
        // Hints are granted before navigation pops back to the root view.
        GiveHints();
        Singleton<NavigationManager>.Instance.PopToRoot();
    }
    
    public void GiveHints()
    {
        int hintsReward = Singleton<UserProperties>.Instance.PackHintReward;
        if (userShared)
        {
            // For example, a pack reward of 3 becomes 6 after a successful share.
            hintsReward *= 2;
        }

        Spitfire.WordBrainMethods.GiveHints(hintsReward, DepositHintsRequest.PACK_COMPLETE);
        SnackbarHelper.ShowNewHintsEarned(hintsReward);
    }
}
