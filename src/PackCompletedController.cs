/*
 * Runs the pack-completed screen. Open pushes the view onto navigation and calls Init, which fills
 * in the pack image, title and share-bonus text, starts preparing the next pack and plays
 * particles. A successful Facebook or Twitter share sets userShared and hides the share panel. The
 * Next button grants hints, doubled after a share, fades out the buttons, shows the next pack for
 * two seconds, then pops the view and starts that pack at level 0. Awake must have run before Open
 * is called, because it sets the static view reference.
 */
using UnityEngine;
using Fenlera;
using System;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;


public class PackCompletedController : MonoBehaviour {
  public GameObject packimage;
  public GameObject headerText;
  public GameObject bonusText;
  public GameObject shareBonus;
  public GameObject nextButton;
  public Text shareBonusInfoText;
  public GameObject twitterShareButton;
  public ParticleSystem particleEmitter;
  private int currentPackId;

    [SerializeField]
    private WBGameController gameController;
    
    public CanvasGroup canvasGroup;

  public float fadeDuration = 0.25f;

    private Image image;
    private Text header;
    private Text shareHeader;

    bool userShared;

    /// <summary>
    /// The view is static so that the static Open can reach it. Open uses whichever instance ran
    /// Awake last.
    /// </summary>
    static ViewController viewController;


    private void Awake()
    {
        viewController = GetComponent<ViewController>();
    }

    // Use this for initialization
    void Start()
    {
        // The screen starts hidden with no fade. The canvasGroup field is replaced here by the
        // CanvasGroup on this object.
        SetVisible(false);

        image = packimage.GetComponentInChildren<Image>();
        header = headerText.GetComponentInChildren<Text>();

        canvasGroup = GetComponent<CanvasGroup>();

        shareHeader = bonusText.GetComponent<Text>();
    }

    public void Init(int packId)
    {
        currentPackId = packId;
        // Resetting the flag keeps a share on an earlier pack from doubling this pack's reward.
        userShared = false;

        SetVisible(true);

        // The Next button and the share panel are shown at once, without a fade.
        SetGameObjectVisible(nextButton, true, false);
        SetGameObjectVisible(shareBonus, true, false);

        SetShareLayoutVisibility();

        SetImageFromPack(packId);
        // The upper-cased pack name fills the "%s" placeholders, and the hint reward fills the
        // "%d" ones. Both are filled by text replacement, not string.Format.
        var packName = Localization.Instance.GetString(LevelManager.Instance.GetPack(packId).Name).ToUpper();

        header.text = Localization.Instance.GetString("level_pack_solved").Replace("%s", packName);
        shareHeader.text = Localization.Instance.GetString("level_pack_bonus").Replace("%d", UserProperties.Instance.PackHintReward.ToString());

        // The extra share-bonus line appears only when Twitter sharing is available.
        if (Singleton<SocialManager>.Instance.IsTwitterAvailable())
        {
            shareBonusInfoText.text = Localization.Instance.GetString("double_your_hints").Replace("%s", packName).Replace("%d", UserProperties.Instance.PackHintReward.ToString());
        }
        else
        {
            shareBonusInfoText.text = String.Empty;
        }

        // The next pack is prepared while this screen shows. ShowNextPackAndProceed later reads
        // gameController.CurrentPackId as the pack to display and start.
        gameController.InitNextPack();

        particleEmitter.Play();

    }

    public static void Open( int currentPackId)
    {
        NavigationManager.Instance.Push(viewController);
        viewController.GetComponent<PackCompletedController>().Init(currentPackId);
    }

    private void SetVisible(bool visible)
    {
        // Input is enabled only after the fade-in completes, so taps during the fade do not reach
        // the buttons. Hiding is instant.
        if (visible)
        {
           canvasGroup.DOFade(1.0f, fadeDuration).OnComplete(() => {

                canvasGroup.blocksRaycasts = true;
                canvasGroup.interactable = true;
            });
        }
        else
        {
            canvasGroup.alpha = 0.0f;
            canvasGroup.interactable = visible;
            canvasGroup.blocksRaycasts = visible;
        }
    }

    /// <summary>
    /// Sets the image based on the pack's name
    /// </summary>
    /// <param name="packId"></param>
    private void SetImageFromPack(int packId)
    {
        image.sprite = IconsManager.Instance.GetIcon(LevelManager.Instance.GetPack(packId).Name);
    }

    private void InitNextLevelPackInBackground()
    {
        gameController.InitNextPack();
    }

    private string GetSolvedByText()
    {
        // English gets the ordinal form from ToOrdinalString, and other languages get the plain
        // number.
        if (Localization.Instance.language == Language.ENGLISH)
        {
            return GetSolvedBy().ToOrdinalString();
        }
        else
        {
            return GetSolvedBy().ToString();
        }
    }

    private int GetSolvedBy()
    {
        // For example, pack 1 reads level 9 and pack 2 reads level 19.
        return LevelManager.Instance.GetSolvedBy(currentPackId, currentPackId < 2 ? 9 : 19); // Show the last level OF THE PACK's solvedBy count (level index starting at 0)
    }

    /// <summary>
    /// Shares on Facebook.
    /// </summary>
    public void ShareOnFacebookAction()
    {
        string packName = Localization.Instance.GetString(LevelManager.Instance.GetPack(currentPackId).Name);

        string message = string.Format(Localization.Instance.GetString("pack_solved_share"), GetSolvedByText(), packName);

        string link = Syreza.Environment.Instance.DownloadUrl;

        string picture = "http://assets.example/facebook/wordbrain/logo.png";

        string title = "WordBrain";

        // Only a successful share sets the flag and hides the panel. A failed or cancelled share
        // leaves both unchanged.
        FacebookHelper.ShareToFeed(link, title, message, picture, (bool success) =>
        {
            if (success)
            {
                userShared = true;
                HideSharingView();
            }
        });
    }

    /// <summary>
    /// Shares on twitter.
    /// </summary>
    public void ShareOnTwitterAction()
    {
        var packName = Localization.Instance.GetString(LevelManager.Instance.GetPack(currentPackId).Name);
        var message = string.Format(Localization.Instance.GetString("pack_solved_share_short"), GetSolvedByText(), packName);

        // The Twitter callback follows the same rule as Facebook: only success counts toward the
        // doubled reward.
        Singleton<Fenlera.SocialManager>.Instance.TwitterShare(message, (success) =>
            {
                if (success)
                {
                    userShared = true;
                    HideSharingView();
                }
            });
    }

    /// <summary>
    /// Called by the Next button
    /// </summary>
    public void DisplayNextPack()
    {
        // Hints are granted first, so the reward uses userShared as it stands when Next is tapped.
        GiveHints();
        
        SetGameObjectVisible(nextButton, false, true);
        SetGameObjectVisible(shareBonus, false, true);

        StartCoroutine(ShowNextPackAndProceed());
    }


    public void GiveHints()
    {
        int hintsEarned = UserProperties.Instance.PackHintReward;

        if(userShared)
        {
            // For example, a reward of 3 hints becomes 6 after a successful share.
            hintsEarned = hintsEarned * 2;
        }

        Spitfire.WordBrainMethods.GiveHints(hintsEarned, DepositHintsRequest.PACK_COMPLETE, null);

        SnackbarHelper.ShowNewHintsEarned(hintsEarned);
    }


    /// <summary>
    /// Coroutine for transitioning to next pack info
    /// </summary>
    private IEnumerator ShowNextPackAndProceed()
    {
        var nextPackId = gameController.CurrentPackId;

        SetImageFromPack(nextPackId);
        header.text = Localization.Instance.GetString("next_pack");
        SetGameObjectVisible( shareBonus, false, true );
        shareHeader.text = Localization.Instance.GetString(LevelManager.Instance.GetPack(nextPackId).Name).ToUpper();

        // WaitForSeconds counts scaled time, so the next pack stays on screen for two seconds of
        // game time.
        yield return new WaitForSeconds(2f);

        // The view is popped before the next pack is initialized at level 0.
        NavigationManager.Instance.Pop();
        gameController.Initialize(nextPackId, 0);
    }
    /// <summary>
    /// Sets the individual game object visibility
    /// </summary>
    private void SetGameObjectVisible(GameObject go, bool visible, bool animate)
    {
        // The target GameObject must have a CanvasGroup. Input flags change at once, even when
        // alpha animates, so a fading element stops taking taps right away.
        var cg = go.GetComponent<CanvasGroup>();
        var alpha = visible ? 1.0f : 0.0f;

        if (animate)
        {
            StartCoroutine(FadeCanvasGroup(cg, fadeDuration, alpha));
        }
        else
        {
            cg.alpha = alpha;
        }

        cg.interactable = visible;
        cg.blocksRaycasts = visible;
    }

    /// <summary>
    /// Coroutine for fading an object
    /// </summary>
    private IEnumerator FadeCanvasGroup(CanvasGroup cg, float duration, float targetAlpha)
    {
        // The curve runs from the current alpha at time 0 to the target alpha at duration, and is
        // sampled with the frame time added up each frame.
        var animationCurve = AnimationCurve.EaseInOut(0, cg.alpha, duration, targetAlpha);

        var time = 0.0f;

        while (time < duration)
        {
            time += Time.deltaTime;
            cg.alpha = animationCurve.Evaluate(time);
            yield return null;
        }

        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
    }


    void SetShareLayoutVisibility()
    {
        // The Twitter button is shown only when Twitter sharing is available.
        if (!Singleton<Fenlera.SocialManager>.Instance.IsTwitterAvailable())
        {
            Debug.Log("-- - - - - - - -- SHARE: NO TWITTER INSTALLED");
            twitterShareButton.SetActive(false);
        }
        else
        {
            twitterShareButton.SetActive(true);
        }
    }


    void HideSharingView()
    {
        // The share panel is hidden instantly and stops taking input.
        SetGameObjectVisible( shareBonus, false, false );
    }
    void CenterSingleShareButton()
    {
    }
}
