// MainScene: the canvas with the navigation and its header, the alert and snackbar machinery, the
// shade, the main view, and the managers the game keeps beside them. The other views are added
// by their own builders through MainUi.
using Fenlera;
using Syreza;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class MainScene
    {
        public static void Build()
        {
            // Set first, because every SceneKit.Prefab call in the builders below relies on this
            // holder, and Decorations searches it.
            SceneKit.PrefabHolder = SceneKit.Make("Prefabs", null, false);
            var ui = new MainUi();
            ui.Canvas = SceneKit.Make<Canvas>("MainCanvas").transform;
            ((RectTransform)ui.Canvas).sizeDelta = new Vector2(Screen.width, Screen.height);
            ui.Views = SceneKit.Make("ScreenSpaceViews", ui.Canvas).transform;
            ui.Header = SceneKit.Make("Header", ui.Canvas).transform;

            // Order matters. BuildMainView sets ui.MainView for the navigation root and the event
            // button. BuildAlerts sets ui.ChoiceAlertPrefab before BuildCampaign reads it.
            BuildManagers(ui);
            BuildMainView(ui);
            BuildNavigation(ui);
            BuildAlerts(ui);
            BuildSnackbars(ui);
            BuildCampaign(ui);

            ListViews.Build(ui);
            // BoardView and BuildCampaign must precede CampaignViews, which reads the board and
            // the campaign manager. Decorations comes last because it scans the prefabs built
            // before it.
            BoardView.Build(ui);
            StoreView.Build(ui);
            CampaignViews.Build(ui);
            SettingsViews.Build(ui);
            Popups.Build(ui);
            PuzzleViews.Build(ui);
            ConsoleView.Build(ui);
            Decorations.Build(ui);
        }

        private static void BuildManagers(MainUi ui)
        {
            MasterCommander commander = SceneKit.Make<MasterCommander>("MasterCommander");
            ServerSyncIndicator indicator = SceneKit.Make<ServerSyncIndicator>("ServerSyncIndicator", ui.Canvas);
            // The label's name SyncPreloader is the path Decorations uses to attach the spinner.
            indicator.Set("m_preLoader", SceneKit.Localized(SceneKit.Label("SyncPreloader", indicator.transform, "SYNCING"), "syncing").gameObject);
            commander.Set("m_serverSyncIndicator", indicator);
            SceneKit.Make<DavinciExceptionHandler>("DavinciExceptionHandler");
            SceneKit.Make<AutoGC>("AutoGC");
            SceneKit.Make<NativeKeyboardManager>("NativeKeyboardManager");
            SceneKit.Make<Social>("Social");
        }

        private static void BuildMainView(MainUi ui)
        {
            WBViewController view = SceneKit.View("MainView", ui.Views, WBViewController.ScreenName.Main, false, false);
            ui.MainView = view;
            MainController main = view.gameObject.AddComponent<MainController>();

            BrainSizeController brainSize = SceneKit.Make<BrainSizeController>("BrainSize", view.transform);
            brainSize.gameObject.AddComponent<Text>();
            ProgressPieChart chart = SceneKit.Make<ProgressPieChart>("ProgressChart", view.transform);
            chart.fillImage = SceneKit.Image("Fill", chart.transform);
            chart.infoText = SceneKit.Label("Percent", chart.transform);
            SceneKit.Make<VersionText>("Version", view.transform);

            SceneKit.Localized(SceneKit.Button("PlayButton", view.transform, main, "PlayGame", "PLAY"), "play");
            // CampaignViews finds this button by the name StoreButton and uses it as the collect
            // animation's target.
            SceneKit.Localized(SceneKit.Button("StoreButton", view.transform, main, "ShowStore", "STORE"), "store");
            SceneKit.Localized(SceneKit.Button("InstructionsButton", view.transform, main, "ShowInstructions", "HOW TO PLAY"), "how_to_play");
            SceneKit.Localized(SceneKit.Button("FetchPuzzleButton", view.transform, main, "FetchPuzzle", "PLAY A PUZZLE"), "play_a_puzzle");
            Button create = SceneKit.Localized(SceneKit.Button("CreatePuzzleButton", view.transform, main, "CreatePuzzle", "CREATE A PUZZLE"), "create_a_puzzle");
            // The game's main controller gets the create button by the field name
            // CreatePuzzleButton.
            main.Set("CreatePuzzleButton", create.gameObject);

            RequestReadStateListener stateListener = view.gameObject.AddComponent<RequestReadStateListener>();
            // One read-state response updates both the brain size and the progress chart.
            SceneKit.Listen(stateListener, "OnResponse", brainSize, "OnUserStateRead");
            SceneKit.Listen(stateListener, "OnResponse", chart, "OnUserStateRead");
            RequestLoginListener loginListener = view.gameObject.AddComponent<RequestLoginListener>();
            SceneKit.Refresh(loginListener, "OnResponse", view.transform.Find("Version").gameObject);
            view.gameObject.AddComponent<RequestSettingsListener>();
        }

        private static void BuildNavigation(MainUi ui)
        {
            WBNavigationManager navigation = SceneKit.Make<WBNavigationManager>("Navigation", ui.Canvas);
            ui.Navigation = navigation;
            ThemedGroup headerTheme = ui.Header.gameObject.AddComponent<ThemedGroup>();
            Button back = SceneKit.Localized(SceneKit.Button("BackButton", ui.Header, navigation, "Pop", "BACK"), "back");
            GameObject right = SceneKit.Make("RightButton", ui.Header);
            navigation.Set("m_backButton", back.gameObject)
                .Set("m_rightButton", right)
                .Set("m_headerViewThemedGroup", headerTheme)
                .Set("m_rootViewController", ui.MainView);
        }

        private static void BuildAlerts(MainUi ui)
        {
            ShadeController shade = SceneKit.Make<ShadeController>("Shade", ui.Canvas);
            // The shade starts transparent; its full-size Button routes taps on it to
            // ShadeController.OnClick.
            shade.gameObject.AddComponent<CanvasGroup>().alpha = 0f;
            SceneKit.OnClick(shade.gameObject.AddComponent<Button>(), shade, "OnClick");

            SceneKit.Make<AlertViewManagerNew>("Alerts", ui.Canvas);
            ui.ChoiceAlertPrefab = ChoiceAlert<MessageChoiceAlertView>("MessageChoiceAlertView");
            // The helper's confirmation alert is the same prefab as ui.ChoiceAlertPrefab.
            SceneKit.Make<AlertViewHelper>("AlertViewHelper").Set("m_confirmationAlertViewPrefab", ui.ChoiceAlertPrefab);
        }

        /// <summary>A choice alert prefab: title, body, and confirm and cancel buttons with their labels.</summary>
        public static T ChoiceAlert<T>(string name) where T : ChoiceAlertViewNew
        {
            T alert = SceneKit.Prefab<T>(name);
            Transform t = alert.transform;
            alert.Set("titleText", SceneKit.Label("Title", t))
                .Set("bodyText", SceneKit.Label("Body", t));
            Button confirm = SceneKit.Button("ConfirmButton", t, alert, "Confirm");
            Button cancel = SceneKit.Button("CancelButton", t, alert, "Cancel");
            // Each button's label is a separate Text child, so the alert can set its wording.
            alert.Set("confirmButtonText", SceneKit.Label("Text", confirm.transform))
                .Set("cancelButtonText", SceneKit.Label("Text", cancel.transform));
            return alert;
        }

        private static void BuildSnackbars(MainUi ui)
        {
            SnackbarManager snackbars = SceneKit.Make<SnackbarManager>("Snackbars", ui.Canvas);
            snackbars.Set("snackbarInfoPrefab", Snackbar("SnackbarInfo"))
                .Set("snackbarInfoGiftPrefab", Snackbar("SnackbarGift"))
                .Set("snackbarErrorPrefab", Snackbar("SnackbarError"))
                .Set("snackbarParentTransform", snackbars.transform);
        }

        private static GameObject Snackbar(string name)
        {
            Snackbar snackbar = SceneKit.Prefab<Snackbar>(name);
            snackbar.Set("messageText", SceneKit.Label("Message", snackbar.transform));
            return snackbar.gameObject;
        }

        private static void BuildCampaign(MainUi ui)
        {
            CampaignManager campaign = SceneKit.Make<CampaignManager>("CampaignManager");
            ui.Campaign = campaign;
            // The campaign theme's colours are filled in later by CampaignViews.Build.
            ThemeModel defaultTheme = ScriptableObject.CreateInstance<ThemeModel>();
            ThemeModel campaignTheme = ScriptableObject.CreateInstance<ThemeModel>();
            campaignTheme.Set("m_themeType", ThemeType.Campaign);

            CampaignMainButton eventButton = SceneKit.Make<CampaignMainButton>("EventButton", ui.MainView.transform, false);
            Transform t = eventButton.transform;
            CollectableTextController stamps = SceneKit.Make<CollectableTextController>("EventStamps", t);
            stamps.Set("m_collectableText", stamps.GetComponent<Text>() ?? stamps.gameObject.AddComponent<Text>());
            eventButton.Set("m_particleSystem", SceneKit.Make<ParticleSystem>("Particles", t))
                .Set("m_titleText", SceneKit.Label("EventTitle", t))
                .Set("m_descriptionText", SceneKit.Label("EventDescription", t))
                .Set("m_button", eventButton.gameObject.AddComponent<Button>())
                .Set("m_buttonThemedGroup", eventButton.gameObject.AddComponent<ThemedGroup>())
                .Set("m_collectableTextController", stamps);

            // The three alert prefabs and the collect target are placeholders. CampaignViews.Build
            // replaces them with the campaign alerts and the StoreButton.
            campaign.Set("m_defaultTheme", defaultTheme)
                .Set("m_campaignTheme", campaignTheme)
                .Set("m_campaignGenericAlertPrefab", ui.ChoiceAlertPrefab)
                .Set("m_campaignComeBackAlertPrefab", ui.ChoiceAlertPrefab)
                .Set("m_campaignFormAlertPrefab", ui.ChoiceAlertPrefab)
                .Set("m_campaignMainButton", eventButton)
                .Set("m_mainViewController", ui.MainView)
                .Set("m_collectAnimationTarget", stamps.transform);
        }
    }
}
