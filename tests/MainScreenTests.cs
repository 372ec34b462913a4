using Fenlera;
using Syreza;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MainScreenTests
    {
        [Fact]
        public void TheMainScreenShowsAfterStartUpWithTheSignedInUser()
        {
            using (var game = TestGame.Quiet())
            {
                // The "back" closes the first-start tutorial, and the second wait lets the main
                // view settle before the screen is read.
                string screen = game.Run("wait 6", "back", "wait 2", "screen");

                Assert.Contains("view: MainView", screen);
                Assert.Contains("[PlayButton]", screen);
                Assert.Contains("BrainSize: 0", screen);
                Assert.Contains("Percent: 0%", screen);
                Assert.Contains("#" + Spitfire.UserMethods.Player.userId, screen);
                Assert.Contains("Server sync complete", game.Log);
            }
        }

        [Fact]
        public void TheBackButtonAsksBeforeQuitting()
        {
            using (var game = TestGame.Quiet())
            {
                // The quit prompt is expected only after the third back press, counted from the
                // start with the tutorial still open.
                string screen = game.Run("wait 6", "back", "back", "back", "screen");
                Assert.Contains("alert MessageChoiceAlertView", screen);
                Assert.Contains("Title: QUIT", screen);

                screen = game.Run("tap CancelButton", "screen");
                Assert.DoesNotContain("alert MessageChoiceAlertView", screen);
                Assert.False(game.Session.Ended);

                // After a cancel, back opens the prompt again. The session ends only on confirm.
                game.Run("back", "tap ConfirmButton", "wait 1");
                Assert.True(game.Session.Ended);
            }
        }

        [Fact]
        public void NavigationKeepsItsRootAndShowsTheViewUnderAModal()
        {
            using (var game = TestGame.Quiet())
            {
                game.Run("wait 6", "back");
                NavigationManager navigation = NavigationManager.Instance;
                ViewController root = navigation.CurrentView;
                var plain = new GameObject("Plain").AddComponent<ViewController>();
                var modal = new GameObject("Modal").AddComponent<ViewController>();
                modal.isModal = true;

                // Popping when only the root is left does nothing, and the root stays current.
                navigation.Pop();
                Assert.Same(root, navigation.CurrentView);

                navigation.Push(plain);
                Assert.False(root.gameObject.activeSelf);
                navigation.Push(modal);
                // A modal leaves the view under it active. A plain push deactivates the view
                // below, as the root just was.
                Assert.True(plain.gameObject.activeSelf);
                Assert.True(navigation.IsActiveView(modal));

                navigation.PopToRoot();
                Assert.Same(root, navigation.CurrentView);
                Assert.True(root.gameObject.activeSelf);
                Assert.False(plain.gameObject.activeSelf);
            }
        }

        [Fact]
        public void ShowFirstGoesBeforeQueuedAlertsAndEachChoiceRunsItsCallbackThenHidden()
        {
            using (var game = TestGame.Quiet())
            {
                game.Run("wait 6", "back");
                AlertViewManagerNew alerts = AlertViewManagerNew.Instance;
                // The prefab is read by its private field name, so renaming that field breaks this
                // test.
                AlertViewNew prefab = (AlertViewNew)Player.SceneKit.Get(AlertViewHelper.Instance, "m_confirmationAlertViewPrefab");
                string calls = "";
                MessageChoiceAlertData Data(string name) => new MessageChoiceAlertData
                {
                    titleText = name,
                    OnConfirm = () => calls += name + ".confirm ",
                    OnCancel = () => calls += name + ".cancel ",
                    OnHidden = () => calls += name + ".hidden ",
                };

                alerts.Show(prefab, Data("a"));
                alerts.Show(prefab, Data("b"));
                // ShowFirst goes ahead of the queued "b" but not of "a", which is already showing,
                // so the order is a, c, b. Dismissing "b" runs only its hidden callback, with
                // neither confirm nor cancel.
                alerts.ShowFirst(prefab, Data("c"));

                ((ChoiceAlertViewNew)alerts.CurrentAlert).Confirm();
                ((ChoiceAlertViewNew)alerts.CurrentAlert).Cancel();
                alerts.DismissCurrentAlert();

                Assert.Equal("a.confirm a.hidden c.cancel c.hidden b.hidden ", calls);
                Assert.False(alerts.IsShowingAlert);
            }
        }
    }
}
