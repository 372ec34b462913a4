// MainScene's the daily challenge: the event button, collectables, the campaign alerts and the reminder.
using System.Linq;
using Fenlera;
using Syreza;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class CampaignViews
    {
        public static void Build(MainUi ui)
        {
            CampaignManager campaign = ui.Campaign;
            ((ThemeModel)SceneKit.Get(campaign, "m_campaignTheme")).Set("m_themeColors", CampaignColors());
            CampaignMainButton eventButton = (CampaignMainButton)SceneKit.Get(campaign, "m_campaignMainButton");
            ((ParticleSystem)SceneKit.Get(eventButton, "m_particleSystem")).gameObject.AddComponent<Renderer>();
            // The count shows in the Text its controller requires (the first one on the object).
            var eventStamps = (CollectableTextController)SceneKit.Get(eventButton, "m_collectableTextController");
            eventStamps.Set("m_collectableText", eventStamps.GetComponent<Text>());

            // The header takes the theme of what it shows: its background is themed.
            var headerBackground = new ThemedElement().Set("m_graphicElement", SceneKit.Image("HeaderBackground", ui.Header))
                .Set("m_colorType", ThemeModel.ColorType.PrimaryBackground);
            // Moved first so it draws behind the header's other children.
            ui.Header.Find("HeaderBackground").SetAsFirstSibling();
            // Replaces the group's list, so the background becomes its only themed element.
            ui.Header.GetComponent<ThemedGroup>().Set("m_group", new System.Collections.Generic.List<ThemedElement> { headerBackground });

            // These replace the placeholder prefabs and the collect target that
            // MainScene.BuildCampaign set. The StoreButton is the one BuildMainView made.
            campaign.Set("m_campaignGenericAlertPrefab", MainScene.ChoiceAlert<MessageChoiceAlertView>("CampaignAlert"))
                .Set("m_campaignComeBackAlertPrefab", ComeBackAlert())
                .Set("m_campaignFormAlertPrefab", FormAlert())
                .Set("m_collectAnimationPrefab", CollectAnimation())
                .Set("m_collectAnimationTarget", ui.MainView.transform.Find("StoreButton"));

            // The search includes inactive objects and relies on BoardView.Build having run before
            // this.
            BoardController board = ui.Views.GetComponentInChildren<BoardController>(true);
            Image stamp = SceneKit.Prefab<Image>("Stamp");
            stamp.gameObject.AddComponent<Stamp>();
            board.Set("m_collectablePrefab", stamp.gameObject);
            WBViewController boardView = board.GetComponentInParent<WBViewController>();
            CollectableButton collectable = CollectableButton(boardView.transform);
            // ChallengeOnly reads the WBGameController on this same object, which BoardView.Build
            // added there.
            boardView.gameObject.AddComponent<ChallengeOnly>().Set("m_target", collectable.gameObject);
            board.Set("m_collectableButton", collectable);

            GameObject scheduler = SceneKit.Make("NotificationScheduler");
            scheduler.AddComponent<NotificationScheduler>();
            scheduler.AddComponent<WBNotificationScheduler>();
        }

        private static ThemeColor[] CampaignColors()
        {
            var colors = new Color32[]
            {
                new Color32(60, 20, 70, 255), new Color32(80, 30, 90, 255), new Color32(255, 240, 250, 255),
                new Color32(220, 190, 230, 255), new Color32(255, 200, 0, 255), new Color32(255, 200, 0, 255),
                new Color32(60, 20, 70, 255), new Color32(80, 30, 90, 255), new Color32(255, 240, 250, 255),
                new Color32(255, 240, 250, 255), new Color32(255, 120, 180, 255), new Color32(255, 69, 156, 255),
                new Color32(60, 20, 70, 255), new Color32(255, 255, 255, 255), new Color32(80, 30, 90, 255),
            };
            // Position i becomes ColorType i, so the array order must follow the enum order. Entry
            // 0 is ColorType 0; entries 4 and 5 share one colour.
            return colors.Select((c, i) => new ThemeColor((ThemeModel.ColorType)i, c)).ToArray();
        }

        /// <summary>A choice alert whose texts are its title and body: a close button, and a confirm button when given its label's key.</summary>
        private static T Choice<T>(string name, string confirm) where T : ChoiceAlertViewNew
        {
            T alert = SceneKit.Prefab<T>(name);
            Transform t = alert.transform;
            alert.Set("titleText", SceneKit.Label("Title", t)).Set("bodyText", SceneKit.Label("Body", t));
            // A null key means the alert gets no confirm button. Otherwise the key, upper-cased,
            // is the fallback label, so "done" shows "DONE".
            if (confirm != null)
            {
                SceneKit.Localized(SceneKit.Button("ConfirmButton", t, alert, "Confirm", confirm.ToUpperInvariant()), confirm);
            }
            SceneKit.Localized(SceneKit.Button("CancelButton", t, alert, "Cancel", "CLOSE"), "close");
            return alert;
        }

        /// <summary>The come-back alert: follow buttons, the Twitter share with its reward row, and the newsletter e-mail row.</summary>
        private static CampaignComeBackAlertView ComeBackAlert()
        {
            CampaignComeBackAlertView alert = Choice<CampaignComeBackAlertView>("CampaignComeBackAlert", "done");
            Transform t = alert.transform;
            alert.Set("m_followText", SceneKit.Label("Follow", t));
            SceneKit.Button("FacebookFollowButton", t, alert, "OpenFacebookPage", "FACEBOOK");
            SceneKit.Button("TwitterFollowButton", t, alert, "OpenTwitterPage", "TWITTER");
            alert.Set("m_shareText", SceneKit.Label("ShareReward", SceneKit.Make("ShareRow", t).transform));
            Button share = SceneKit.Button("TwitterShareButton", t, alert, "ShareOnTwitter");
            alert.Set("m_twitterShareButton", share.gameObject).Set("m_shareButtonText", SceneKit.Label("Text", share.transform));
            SceneKit.Localized(SceneKit.Button("NewsletterButton", t, alert, "NewsletterSignUp", "NEWSLETTER"), "newsletter");
            Transform emailRow = SceneKit.Make("EmailRow", t).transform;
            InputField email = SceneKit.Make<InputField>("EmailInput", emailRow);
            email.textComponent = SceneKit.Label("Text", email.transform);
            email.contentType = InputField.ContentType.EmailAddress;
            SceneKit.Localized(SceneKit.Button("SendEmailButton", emailRow, alert, "OnEmailInputSend", "SEND"), "send");
            return alert.Set("m_emailInput", email);
        }

        /// <summary>The form alert: a row for each step's field, and previous, next and send buttons.</summary>
        private static CampaignFormAlertView FormAlert()
        {
            // Null leaves only the close button; the form moves on with its own previous, next and
            // send buttons.
            CampaignFormAlertView alert = Choice<CampaignFormAlertView>("CampaignFormAlert", null);
            Transform t = alert.transform;
            NativeInputField email = PuzzleViews.Field("EmailField", SceneKit.Make("EmailRow", t).transform);
            email.contentType = InputField.ContentType.EmailAddress;
            return alert.Set("m_nameNativeInputField", PuzzleViews.Field("NameField", SceneKit.Make("NameRow", t).transform))
                .Set("m_emailNativeInputField", email)
                .Set("m_messageNativeInputField", PuzzleViews.Field("MessageField", SceneKit.Make("MessageRow", t).transform))
                .Set("m_previousButton", SceneKit.Localized(SceneKit.Button("PreviousButton", t, alert, "PreviousState", "BACK"), "back").transform)
                .Set("m_nextButton", SceneKit.Localized(SceneKit.Button("NextButton", t, alert, "NextState", "NEXT"), "next").transform)
                .Set("m_sendButton", SceneKit.Localized(SceneKit.Button("SendButton", t, alert, "Send", "SEND"), "send").transform);
        }

        /// <summary>The collect animation: shade, icon, pulse and particles, and the hints that fly to the target.</summary>
        private static CampaignCollectAnimation CollectAnimation()
        {
            CampaignCollectAnimation animation = SceneKit.Prefab<CampaignCollectAnimation>("CampaignCollectAnimation");
            Transform t = animation.transform;
            CollectableItem hint = SceneKit.Prefab<CollectableItem>("CollectableHint");
            hint.gameObject.AddComponent<Image>();
            return animation.Set("m_shadeImage", SceneKit.Image("Shade", t))
                .Set("m_iconImage", SceneKit.Image("Icon", t))
                .Set("m_pulseAnimation", SceneKit.Make<PulseAnimation>("Pulse", t))
                .Set("m_particleSystem", SceneKit.Make<ParticleSystem>("Particles", t))
                .Set("m_collectableHintPrefab", hint);
        }

        /// <summary>The stamp count on the board; tapping it shows the progress alert with the rank.</summary>
        private static CollectableButton CollectableButton(Transform parent)
        {
            CampaignCollectableProgressAlertView progress = MainScene.ChoiceAlert<CampaignCollectableProgressAlertView>("CampaignProgressAlert");
            progress.Set("m_progressImage", SceneKit.Image("Rank", progress.transform))
                .Set("m_noProgressSprite", new Sprite { name = "NoRank" })
                .Set("m_progressSprites", Enumerable.Range(0, 11).Select(i => new Sprite { name = "Rank" + i }).ToArray());

            Button button = SceneKit.Button("CollectableButton", parent);
            CollectableTextController text = SceneKit.Make<CollectableTextController>("Stamps", button.transform);
            // The count is written into the Text on the Stamps object itself.
            text.Set("m_collectableText", text.GetComponent<Text>());
            return button.gameObject.AddComponent<CollectableButton>()
                .Set("m_collectableStatusAlertPrefab", progress)
                .Set("m_collectParticleSystem", SceneKit.Make<ParticleSystem>("Particles", button.transform))
                .Set("m_collectPulseAnimation", button.gameObject.AddComponent<PulseAnimation>())
                .Set("m_collectableTextController", text)
                .Set("m_icon", SceneKit.Image("StampIcon", button.transform));
        }
    }

    /// <summary>Shows its target only while the board plays a challenge level, as the scene binds it to the game's level type.</summary>
    public class ChallengeOnly : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_target;

        /// <summary>
        /// Runs every frame after Update, so the target follows level changes within the same
        /// frame.
        /// </summary>
        private void LateUpdate()
        {
            // Reads the game's private field by its name, so renaming that field breaks this.
            Level level = (Level)SceneKit.Get(GetComponent<WBGameController>(), "m_currentLevelData");
            // With no current level, the target stays hidden.
            m_target.SetActive(level != null && level.IsChallenge());
        }
    }
}
