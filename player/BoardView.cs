// MainScene's the board view, its tiles and answer row, the level-complete, pack-complete and game-complete views.
using Syreza;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public static class BoardView
    {
        public static void Build(MainUi ui)
        {
            // Built before the level-complete, pack-complete and game-complete views, which are
            // added after it under the same ui.Views.
            WBViewController view = SceneKit.View("BoardView", ui.Views, WBViewController.ScreenName.Board);
            Transform t = view.transform;
            // CampaignViews later finds this WBGameController with GetComponent on the board
            // view's own object (ChallengeOnly), so it must stay on this object.
            WBGameController game = view.gameObject.AddComponent<WBGameController>();
            view.gameObject.AddComponent<AudioSource>();
            DiscoveredWordsController discovered = view.gameObject.AddComponent<DiscoveredWordsController>();
            Text wordToFind = SceneKit.Localized(SceneKit.Label("WordToFind", t, "FIND THE WORDS"), "find_the_words");
            BoardStatusText status = SceneKit.Make<BoardStatusText>("Status", t);

            BoardController board = SceneKit.Make<BoardController>("Board", t);
            // The level timer sits on the board's own object and is handed to the board directly.
            board.levelTimer = board.gameObject.AddComponent<LevelTimer>();
            board.gameController = game;
            RectTransform tiles = (RectTransform)SceneKit.Make("Tiles", board.transform).transform;
            tiles.sizeDelta = new Vector2(500f, 500f);
            // Board tiles are created from this prefab under the 500 by 500 Tiles rect.
            board.Set("m_tilePrefab", Tile()).Set("m_tileParent", tiles);

            AnswerController answers = SceneKit.Make<AnswerController>("Answers", t);
            ((RectTransform)answers.transform).sizeDelta = new Vector2(550f, 150f);
            // Answer letters are parented to the answer row itself.
            answers.Set("tileParent", answers.transform);
            answers.tileLetterPrefab = AnswerTile();

            HintTextController hints = HintButtons(t, game);
            Button reset = SceneKit.Button("ResetButton", t);
            ResetButtonController resetController = reset.gameObject.AddComponent<ResetButtonController>();
            SceneKit.OnClick(reset, resetController, "OnClick");
            resetController.Set("gameController", game).Set("spinImageScript", SceneKit.Make<SpinImage>("ResetIcon", reset.transform));
            // The reset button's icon and state respond to the game's OnBoardBroken event.
            SceneKit.Listen(game, "OnBoardBroken", resetController, "OnBoardBroken");

            // Wired last, after every part it references has been created.
            game.Set("boardController", board).Set("answerController", answers).Set("boardStatusText", status)
                .Set("hintController", hints).Set("wordToFind", wordToFind).Set("discoveredWordsController", discovered)
                .Set("gameViewCanvasGroup", view.GetComponent<CanvasGroup>());

            LevelComplete(ui);
            // Only the pack-complete view needs the game controller.
            PackComplete(ui, game);
            GameComplete(ui);
        }

        /// <summary>A board tile: image, letter, intro animation and the pointer entries that trace.</summary>
        private static GameObject Tile()
        {
            // Tile is a prefab, not a live board object; the board creates its tiles from it.
            GameObject tile = SceneKit.Prefab("Tile");
            tile.AddComponent<Image>();
            SceneKit.Label("Letter", tile.transform);
            TileController controller = tile.AddComponent<TileController>();
            tile.AddComponent<TileAnimationIn>();
            tile.AddComponent<AudioSource>();
            // PointerDown starts a trace and PointerEnter extends it as the pointer moves over
            // further tiles.
            SceneKit.Trigger(tile, EventTriggerType.PointerDown, controller, "OnPointerDown");
            SceneKit.Trigger(tile, EventTriggerType.PointerEnter, controller, "OnPointerEnter");
            return tile;
        }

        /// <summary>An answer letter: its empty border, and the letter tile that shows when hinted or found.</summary>
        private static GameObject AnswerTile()
        {
            AnswerTileController tile = SceneKit.Prefab<AnswerTileController>("AnswerTile");
            // The letter tile sits under its own CanvasGroup so it can be shown or hidden as a
            // group over the empty border.
            CanvasGroup hint = SceneKit.Make<CanvasGroup>("HintTile", tile.transform);
            return tile.Set("m_emptyTileBorder", tile.gameObject.AddComponent<Image>())
                .Set("m_tileBackground", hint.gameObject.AddComponent<Image>())
                .Set("m_hintTileCanvasGroup", hint)
                .Set("m_tileText", SceneKit.Label("Letter", hint.transform)).gameObject;
        }

        /// <summary>The standard and the timed-offer hint buttons, swapped by the offers the server sends.</summary>
        private static HintTextController HintButtons(Transform parent, WBGameController game)
        {
            HintButtonsSwapController swap = SceneKit.Make<HintButtonsSwapController>("HintButtons", parent);
            Button standard = SceneKit.Button("HintButton", swap.transform, game, "UseHint");
            HintTextController count = SceneKit.Make<Text>("HintCount", standard.transform).gameObject.AddComponent<HintTextController>();
            Button offer = SceneKit.Button("OfferHintButton", swap.transform, game, "UseHint");
            // The offer button starts hidden; the swap controller shows it in place of the
            // standard button.
            offer.gameObject.SetActive(false);
            SceneKit.Make<Text>("OfferHintCount", offer.transform).gameObject.AddComponent<HintAmountController>();
            // Reads the TimedOfferController already on the swap object and gives it the offer's
            // countdown label.
            swap.GetComponent<TimedOfferController>().Set("timeRemainingText", SceneKit.Label("OfferTimeLeft", offer.transform));
            swap.Set("standardHintButton", standard.gameObject).Set("offerHintButton", offer.gameObject);
            // Only the standard button's count goes to the game as its hint controller; the offer
            // count has its own HintAmountController.
            return count;
        }

        private static GameObject Particles(string name, Transform parent)
        {
            return SceneKit.Make<ParticleSystem>(name, parent).gameObject;
        }

        private static void LevelComplete(MainUi ui)
        {
            WBViewController view = SceneKit.View("LevelCompleteView", ui.Views, WBViewController.ScreenName.LevelComplete, true, false);
            Transform t = view.transform;
            LevelCompleteController controller = view.gameObject.AddComponent<LevelCompleteController>();
            controller.messageLabel = SceneKit.Label("Cheer", t);
            controller.brain = SceneKit.Image("Brain", t).gameObject;
            controller.brainSizeTitleLabel = SceneKit.Localized(SceneKit.Label("BrainSizeTitle", t, "BRAIN SIZE"), "brain_size");
            controller.brainSizeLabel = SceneKit.Label("BrainSize", t);
            // The stars are parented under the prefab holder rather than under this view.
            controller.particleSystem = Particles("Stars", SceneKit.PrefabHolder.transform);

            // The clip is 3 seconds long. Its events fire at 0.6 + i × 0.8 seconds, that is 0.6,
            // 1.4, 2.2 and 3.0, so AnimationCompleted lands exactly at the end of the clip.
            var clip = new AnimationClip { length = 3f };
            string[] events = { "ShowNewBrainSize", "ShowInterstitialAd", "AnimationOutStarted", "AnimationCompleted" };
            for (int i = 0; i < events.Length; i++)
            {
                clip.AddEvent(new AnimationEvent(0.6f + i * 0.8f, events[i]));
            }
            view.gameObject.AddComponent<Animation>().AddClip(clip, "LevelCompleteView");
        }

        private static GameObject Faded(GameObject go)
        {
            // The CanvasGroup lets the object and its children fade together through one alpha.
            go.AddComponent<CanvasGroup>();
            return go;
        }

        private static void PackComplete(MainUi ui, WBGameController game)
        {
            WBViewController view = SceneKit.View("PackCompleteView", ui.Views, WBViewController.ScreenName.PackComplete, false, false);
            Transform t = view.transform;
            PackCompletedController controller = view.gameObject.AddComponent<PackCompletedController>();
            controller.packimage = SceneKit.Image("PackImage", t).gameObject;
            controller.headerText = SceneKit.Label("Header", t).gameObject;
            controller.bonusText = SceneKit.Label("Bonus", t).gameObject;
            controller.shareBonus = Faded(SceneKit.Make("ShareBonus", t));
            controller.shareBonusInfoText = SceneKit.Label("ShareInfo", controller.shareBonus.transform);
            // The Facebook button is reached only through its click handler; the controller keeps
            // no reference to it.
            SceneKit.Localized(SceneKit.Button("FacebookShareButton", controller.shareBonus.transform, controller, "ShareOnFacebookAction", "SHARE"), "share");
            controller.twitterShareButton = SceneKit.Localized(SceneKit.Button("TwitterShareButton", controller.shareBonus.transform, controller, "ShareOnTwitterAction", "TWEET"), "tweet").gameObject;
            controller.nextButton = Faded(SceneKit.Localized(SceneKit.Button("NextButton", t, controller, "DisplayNextPack", "NEXT"), "next").gameObject);
            controller.particleEmitter = Particles("Particles", t).GetComponent<ParticleSystem>();
            controller.canvasGroup = view.GetComponent<CanvasGroup>();
            controller.Set("gameController", game);
        }

        private static void GameComplete(MainUi ui)
        {
            WBViewController view = SceneKit.View("GameCompleteView", ui.Views, WBViewController.ScreenName.GameComplete, false, false);
            Transform t = view.transform;
            GameCompletedView controller = view.gameObject.AddComponent<GameCompletedView>();
            SceneKit.Localized(SceneKit.Label("Title", t, "YOU SOLVED EVERY LEVEL!"), "you_solved_every_level");
            controller.Set("bonusMessageLabel", SceneKit.Localized(SceneKit.Label("BonusMessage", t, "SHARE TO DOUBLE YOUR BONUS HINTS"), "share_to_double_bonus"))
                .Set("starsParticles", Particles("Stars", t).GetComponent<ParticleSystem>())
                .Set("confettiParticles", Particles("Confetti", t).GetComponent<ParticleSystem>());
            SceneKit.Localized(SceneKit.Button("StartOverButton", t, controller, "StartOverButton", "START OVER"), "start_over");
            SceneKit.Localized(SceneKit.Button("TwitterShareButton", t, controller, "ShareOnTwitter", "TWEET"), "tweet");
        }
    }
}
