using Fenlera;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class SettingsTests
    {
        [Fact]
        public void AnotherFlagSwitchesTheLanguageAndItsLevelsAndTheNextStartKeepsIt()
        {
            string folder;
            using (var game = TestGame.Quiet())
            {
                folder = game.DataFolder;
                // The tutorial opens on the first start, so "back" closes it before settings can
                // be reached.
                string screen = game.Run("wait 6", "back", "tap SettingsButton", "tap LanguageButton", "tap Flag_en", "screen");
                Assert.Contains("view: SettingsView", screen);
                Assert.Contains("Title: SETTINGS", screen);

                // The tooltip is reached through its private field, because the button does not
                // expose it.
                RewardedVideoTooltip tooltip = (RewardedVideoTooltip)SceneKit.Get(Object.FindObjectOfType<RewardedVideoButton>(), "m_tooltip");
                tooltip.Show();
                game.Run("wait 0.1");
                Text tooltipText = (Text)SceneKit.Get(tooltip, "m_text");
                string english = tooltipText.text;
                // The tooltip's object is destroyed before the switch, so its text must keep the
                // English value rather than be relocalized.
                Object.Destroy(tooltip.gameObject);
                screen = game.Run("tap LanguageButton", "tap Flag_de", "wait 2", "screen");
                Assert.Equal(english, tooltipText.text);
                Assert.Contains("view: SettingsView", screen);
                Assert.Contains("Title: EINSTELLUNGEN", screen);
                Assert.Contains("Text: SPRACHE", screen);
                Assert.Contains("Text: SPIELEN", screen);
                // Switching language also switches the level set, so the first level's board
                // changes with it.
                Assert.Equal("uabm", LevelManager.Instance.GetLevel(0, 0).BoardString);
            }
            // Reusing the data folder stands for the next start of the program.
            using (var game = new TestGame(folder))
            {
                string screen = game.Run("wait 6", "screen");
                Assert.Contains("view: MainView", screen);
                Assert.Contains("Text: EINSTELLUNGEN", screen);
                Assert.Equal("de", Localization.Instance.language.value);
            }
        }

        [Fact]
        public void TheSoundSwitchMutesAndTheNextStartKeepsIt()
        {
            string folder;
            // This test needs sound, so it does not use the quiet game.
            using (var game = new TestGame())
            {
                folder = game.DataFolder;
                game.Run("wait 6", "back", "tap SettingsButton", "tap SoundToggle");
                Assert.Equal(0f, AudioListener.volume);
            }
            // The volume is reset here, so the second start can only reach 0 by restoring the
            // saved setting.
            AudioListener.volume = 1f;
            using (var game = new TestGame(folder))
            {
                // The tutorial is not shown again on a second start, so settings is reachable
                // without "back".
                game.Run("wait 6");
                Assert.Equal(0f, AudioListener.volume);
                Assert.Contains("[SoundToggle] off", game.Run("tap SettingsButton", "screen"));
                game.Run("tap SoundToggle");
                Assert.Equal(1f, AudioListener.volume);
            }
        }

        [Fact]
        public void TheEmailButtonOpensAMailWithUserVersionAndDevice()
        {
            using (var game = new TestGame())
            {
                game.Run("wait 6", "back", "tap SettingsButton", "tap EmailButton");
                Assert.Contains("OpenURL: mailto:support@example.com?subject=", game.Log);
                // The body is percent-encoded: %3A is a colon, %0A a line break, %20 a space. It
                // holds user, version and device lines.
                Assert.Contains("&body=U%3A1%0A%20V%3A1.0.0%0A%20D%3AStand-in%20Phone%20-%20Android", game.Log);
            }
        }

        [Fact]
        public void TheTutorialShowsOnceOnTheFirstStartTurnsItsPagesAndOpensAgainOnDemand()
        {
            using (var game = TestGame.Quiet())
            {
                // The tutorial only appears after a delay: it is absent at 0.5 seconds and present
                // by 3.5.
                Assert.Contains("view: MainView", game.Run("wait 0.5", "screen"));
                string screen = game.Run("wait 3", "screen");
                Assert.Contains("view: TutorialView", screen);
                Assert.Contains("Header: FIND THE HIDDEN WORDS", screen);

                Assert.Contains("Header: LETTERS FALL DOWN", game.Run("swipe Pages -300", "screen"));
                Assert.Contains("Header: FIND THE HIDDEN WORDS", game.Run("swipe Pages 300", "screen"));
                Assert.Contains("Header: CLEAR THE BOARD", game.Run("tap PageDot 3", "screen"));
                // After closing, the tutorial does not reopen, since it shows only once.
                Assert.Contains("view: MainView", game.Run("back", "wait 3", "screen"));

                screen = game.Run("tap InstructionsButton", "screen");
                Assert.Contains("view: TutorialView", screen);
                Assert.Contains("Header: FIND THE HIDDEN WORDS", screen);
            }
        }

        /// <summary>
        /// Builds a scene with only the loader and localization, so language rules can be tested
        /// without the full game.
        /// </summary>
        private static Localization RulesScene()
        {
            Engine.Reset();
            SceneManager.RegisterBuilder("Rules", () =>
            {
                new GameObject("Loader").AddComponent<SystemLoader>();
                new GameObject("Localization").AddComponent<Localization>();
            });
            SceneManager.LoadScene("Rules");
            return Localization.Instance;
        }

        [Fact]
        public void AMissingStringIsItsKeyAndAnUnknownCodeIsTheDeviceLanguage()
        {
            Localization localization = RulesScene();
            // "xx" is no known code, so the language falls back to the device language set here.
            Application.systemLanguage = SystemLanguage.German;
            localization.SetLanguage("xx", false);

            Assert.Equal(Language.GERMAN, localization.language);
            Assert.Equal("Ton", localization.GetString("sound"));
            // A key with no entry is returned as it stands.
            Assert.Equal("no_such_key", localization.GetString("no_such_key"));
        }

        [Fact]
        public void ALocalizedTextIsInCapitalsExceptGreekAndDropsAngleBrackets()
        {
            Localization localization = RulesScene();
            localization.SetLanguage("en", false);
            var label = new GameObject("Label").AddComponent<LocalizedString>();
            label.key = "sound";
            Engine.Step();
            Assert.Equal("SOUND", label.GetComponent<Text>().text);

            // Angle brackets are dropped and the text is capitalized.
            label.SetText("Take >a hint");
            Assert.Equal("TAKE A HINT", label.GetComponent<Text>().text);
            // Greek text keeps its case.
            localization.language = Language.GREEK;
            label.SetText("Ήχος>");
            Assert.Equal("Ήχος", label.GetComponent<Text>().text);
        }

        [Fact]
        public void AFlagFliesFromWhereItStandsToTheTargetFlag()
        {
            RulesScene();
            Transform list = new GameObject("List").transform;
            // The flag's list sits at y=300 while the target sits at the origin. After one frame
            // the flag must still be near 300, so it moves over time from where it stands.
            list.position = new Vector3(0f, 300f, 0f);
            FlagItem flag = new GameObject("Flag").AddComponent<FlagItem>();
            flag.transform.SetParent(list, false);
            Transform target = new GameObject("Target").transform;
            target.SetParent(new GameObject("Header").transform, false);
            Engine.Step();

            flag.AnimateOut(target);
            Engine.Step();
            Assert.True(flag.transform.position.y > 250f);
        }

        [Fact]
        public void ASwipeTurnsOnePageAndATapGoesForwardWithinThePages()
        {
            RulesScene();
            ScrollRect scroll = new GameObject("Pages", typeof(RectTransform)).AddComponent<ScrollRect>();
            scroll.content = (RectTransform)new GameObject("Content", typeof(RectTransform)).transform;
            var pages = new RectTransform[3];
            for (int i = 0; i < pages.Length; i++)
            {
                pages[i] = (RectTransform)new GameObject("Page", typeof(RectTransform)).transform;
            }
            // The object stays inactive until the private fields are set, because Unity defers
            // Awake on an inactive object until it is activated.
            scroll.gameObject.SetActive(false);
            PagingScrollViewHandler paging = scroll.gameObject.AddComponent<PagingScrollViewHandler>();
            paging.Set("scrollRect", scroll).Set("parentRect", scroll.transform)
                .Set("scrollViewContent", scroll.content).Set("views", pages);
            scroll.gameObject.SetActive(true);

            // Presses at one x position and releases at another, then returns the page the handler
            // settled on.
            int Gesture(float from, float to)
            {
                Input.mousePosition = new Vector3(from, 0f, 0f);
                paging.OnTouchDown();
                Input.mousePosition = new Vector3(to, 0f, 0f);
                paging.OnTouchUp();
                return paging.currentPage;
            }
            // Moving from 200 to 100 is a swipe left, which turns forward one page.
            Assert.Equal(1, Gesture(200f, 100f));
            Assert.Equal(0, Gesture(100f, 200f));
            // A second swipe right on the first page stays on page 0.
            Assert.Equal(0, Gesture(100f, 200f));
            // A 5-pixel move counts as a tap, which goes forward.
            Assert.Equal(1, Gesture(100f, 105f));
            Assert.Equal(2, Gesture(100f, 50f));
            // On the last of three pages, a further swipe left stays on page 2.
            Assert.Equal(2, Gesture(100f, 50f));
        }
    }
}
