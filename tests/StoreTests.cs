using System;
using System.IO;
using System.Linq;
using System.Threading;
using DavinciConnector;
using Fenlera;
using GameServerStandIn;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UniRx;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    /// <summary>The store: hint products, purchases, sharing for hints and offers.</summary>
    public class StoreTests
    {
        /// <summary>Starts in a data folder holding the given server data files and comes to the main view.</summary>
        private static TestGame Start(params (string file, string json)[] serverFiles)
        {
            // Each game gets its own temporary folder, so server data written here cannot leak
            // into another test.
            string folder = Directory.CreateTempSubdirectory("game-test").FullName;
            foreach ((string file, string json) in serverFiles)
            {
                File.WriteAllText(Path.Combine(folder, file), json);
            }
            var game = new TestGame(folder);
            game.Run("wait 6");
            // Up to six rounds of closing start-up alerts and extra views. The loop stops early
            // once the main view is showing with no alert over it.
            for (int i = 0; i < 6 && (NavigationManager.Instance.CurrentView.name != "MainView" || AlertViewManagerNew.Instance.IsShowingAlert); i++)
            {
                // A Cancel button is tried first. If the alert has none (the tap prints
                // "cannot..."), it is confirmed instead. With no alert showing, "back" closes
                // whatever view is over the main one.
                if (!AlertViewManagerNew.Instance.IsShowingAlert || game.Run("tap CancelButton").StartsWith("cannot"))
                {
                    game.Run(AlertViewManagerNew.Instance.IsShowingAlert ? "tap ConfirmButton" : "back");
                }
                game.Run("wait 1");
            }
            return game;
        }

        private static int Hints { get { return Singleton<UserProperties>.Instance.playerProgress.hints; } }

        private static Account Account { get { return GameServer.Current.ReadState().accounts.Single(); } }

        [Fact]
        public void TheStoreListsTheHintPacksByAmountAtTheirListPricesAndNeedsTheNetwork()
        {
            using (var game = Start())
            {
                string screen = game.Run("offline", "tap StoreButton", "wait 0.5", "screen");
                Assert.Contains("view: MainView", screen);
                Assert.Contains("Message: NO NETWORK CONNECTION.", screen);
                // A second tap while still offline is expected to leave no snackbar on screen
                // after three seconds.
                Assert.DoesNotContain("snackbar", game.Run("tap StoreButton", "wait 3", "screen"));

                string[] rows = PlayListTests.Rows(game.Run("online", "tap StoreButton", "wait 0.5", "screen"), "ProductRow");
                Assert.Equal(3, rows.Length);
                Assert.Contains("ProductLabel: 25 HINTS", rows[0]);
                Assert.Contains("PriceLabel: $0.99", rows[0]);
                Assert.Contains("ProductLabel: 125 HINTS", rows[1]);
                Assert.Contains("ProductLabel: 400 HINTS", rows[2]);
                Assert.Contains("PriceLabel: $9.99", rows[2]);

                // With zero hints, the hint button has to open the store instead of spending a
                // hint.
                Singleton<UserProperties>.Instance.playerProgress.hints = 0;
                string board = game.Run("back", "tap PlayButton", "tap PackCell 1", "tap LevelCell 1", "wait 1", "tap HintButton", "wait 0.5", "screen");
                Assert.Contains("view: StoreView", board);
                Assert.Contains("[ProductRow]", board);
            }
        }

        [Fact]
        public void AnUnpaidPurchaseCreditsNothingAndTheStoreStaysUsable()
        {
            using (var game = Start())
            {
                int hints = Hints;
                string screen = game.Run("tap StoreButton", "wait 0.5", "tap ProductRow 1", "wait 1", "screen");
                Assert.Contains("Message: SOMETHING WENT WRONG. PLEASE TRY AGAIN LATER.", screen);
                game.Run("tap ProductRow 2", "wait 1");

                // Split yields one more piece than there are matches, so this counts two
                // "(unpaid)" entries, one per tap.
                Assert.Equal(2, game.Log.Split("(unpaid)").Length - 1);
                Assert.Equal(hints, Hints);
                Assert.Empty(Account.purchases);
                Assert.False(Singleton<UserProperties>.Instance.IsPayer);
            }
        }

        [Fact]
        public void APaidPurchaseIsVerifiedByTheServerCreditedAndMarksThePayer()
        {
            using (var game = Start())
            {
                int hints = Hints;
                // Paid is static and shared by every test, so it is put back in the finally block
                // even when an assertion fails.
                StandInStore.Paid = true;
                try
                {
                    string screen = game.Run("tap StoreButton", "wait 0.5", "tap ProductRow 3", "wait 1", "screen");
                    Assert.Contains("Message: YOU GOT 400 NEW HINTS", screen);
                }
                finally
                {
                    StandInStore.Reset();
                }
                Assert.Equal(hints + 400, Hints);
                Assert.True(Singleton<UserProperties>.Instance.IsPayer);
                Assert.True(Account.payer);
                Assert.Equal("wb_hp_l", Account.purchases.Single().productName);
            }
        }

        [Fact]
        public void SharingGivesTenHintsPerChargeAndHidesTheShareViewWhenNoneAreLeft()
        {
            using (var game = Start())
            {
                int hints = Hints;
                // Sharing closes the store and returns to the main view.
                Assert.Contains("view: MainView", game.Run("tap StoreButton", "wait 0.5", "tap FacebookShareButton", "wait 1", "screen"));
                Assert.Equal(hints + 10, Hints);
                // One of three share charges is used, so two remain.
                Assert.Equal(2, Singleton<UserProperties>.Instance.playerProgress.hintShareRemaining);

                // Two more shares spend the last charges: 3 × 10 = 30 hints, which must match the
                // server's deposits.
                game.Run("tap StoreButton", "wait 0.5", "tap TwitterShareButton", "wait 1", "tap StoreButton", "wait 0.5", "tap TwitterShareButton", "wait 1");
                Assert.Equal(hints + 30, Hints);
                Assert.Equal(30, Account.deposits.Sum(d => d.amount));

                string screen = game.Run("tap StoreButton", "wait 0.5", "screen");
                Assert.Contains("[ProductRow]", screen);
                // With no charges left, the share part of the store is gone while the products
                // remain.
                Assert.DoesNotContain("ShareText", screen);
            }
        }

        [Fact]
        public void ATimeLimitedOfferBadgesTheStoreAndWhenItEndsProductsAreAskedForAgain()
        {
            // The seeded product list is copied and extended with a second sale product, so the
            // offer below has two products to name.
            JObject products = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GameServer", "Data", GameServer.ProductsFileName)));
            ((JArray)products["products"]).Add(JObject.Parse("{\"productId\": 5, \"type\": 3, \"name\": \"wb_hp_xl_sale\", \"foreignId\": \"hint_pack_4_sale\", \"prices\": [{\"currency\": \"USD\", \"amount\": 19.99}], \"walletAmount\": {\"currency\": \"7\", \"amount\": 900}, \"config\": {\"Label\": \"{hint_amount} {hint_text} - sale\", \"OfferConfig\": {}}}"));
            // The offer lasts 8 seconds, which this test later waits out in real time.
            using (var game = Start((GameServer.OffersFileName, "{\"offers\": [{\"campaignKey\": \"sale\", \"productNames\": [\"wb_hp_m_sale\", \"wb_hp_xl_sale\"], \"durationSeconds\": 8}]}"), (GameServer.ProductsFileName, products.ToString())))
            {
                Assert.Contains("BadgeLabel: SALE", game.Run("screen"));
                string store = game.Run("tap StoreButton", "wait 0.5", "screen");
                Assert.Contains("ProductLabel: 200 HINTS - SALE", store);
                Assert.Contains("ProductLabel: 900 HINTS - SALE", store);
                Assert.DoesNotContain("125 HINTS", store);

                // Only compared with a later count, so the off-by-one from Split does not matter.
                int asked = game.Log.Split("<- commerce/details").Length;
                Assert.Contains("OfferTimeLeft: ENDS IN", game.Run("back", "tap PlayButton", "tap PackCell 1", "tap LevelCell 1", "wait 1", "screen"));
                // The controller is fetched while the level view is open, so its buttons can be
                // checked after the offer ends.
                HintButtonsSwapController buttons = UnityEngine.Object.FindObjectOfType<HintButtonsSwapController>();
                // Offer end is measured against the wall clock, so the thread sleeps until half a
                // second past the latest end. The game then gets three seconds to notice and ask
                // for product details again.
                TimeSpan left = Spitfire.Commerce.GetFurthestOfferEndDate().Value - DateTime.Now;
                Thread.Sleep(left + TimeSpan.FromSeconds(0.5));
                game.Run("wait 3");
                Assert.True(game.Log.Split("<- commerce/details").Length > asked);
                // The two buttons are private fields, read through SceneKit.
                Assert.True(((UnityEngine.GameObject)Player.SceneKit.Get(buttons, "standardHintButton")).activeSelf);
                Assert.False(((UnityEngine.GameObject)Player.SceneKit.Get(buttons, "offerHintButton")).activeSelf);
                // Three backs return from the level to the main view.
                Assert.DoesNotContain("BadgeLabel", game.Run("back", "back", "back", "screen"));
                string[] rows = PlayListTests.Rows(game.Run("tap StoreButton", "wait 0.5", "screen"), "ProductRow");
                Assert.Equal(3, rows.Length);
                Assert.Contains("ProductLabel: 125 HINTS", rows[1]);
            }
        }

        [Fact]
        public void AFreeHintCountdownAlreadyDueEmitsNothing()
        {
            bool completed = false;
            // The end time is already past, so the countdown has to complete during Subscribe
            // without any tick. The check on the next line relies on that.
            CountdownTimerHelper.TimerFromDateTime(DateTime.Now.AddSeconds(-5)).Subscribe(x => Assert.Fail("tick " + x), () => completed = true);
            Assert.True(completed);
        }

        [Fact]
        public void TheStoreShowsOnlyHintPacksWithAnAmountAndOffersWithACampaignInPlaceOfWhatTheyReplace()
        {
            // "coins" (type 1) and "empty" (no amount) are not hint packs. "mid_sale" replaces
            // "mid" because the offer names product 6. "lone_sale" has offer config but no
            // campaign, so it is dropped. Rows are ordered by amount: 10, 80, 300.
            string products = @"{""products"": [
                {""productId"": 1, ""type"": 3, ""name"": ""big"", ""walletAmount"": {""currency"": ""7"", ""amount"": 300}},
                {""productId"": 2, ""type"": 1, ""name"": ""coins"", ""walletAmount"": {""currency"": ""9"", ""amount"": 5}},
                {""productId"": 3, ""type"": 3, ""name"": ""empty""},
                {""productId"": 4, ""type"": 3, ""name"": ""mid"", ""walletAmount"": {""currency"": ""7"", ""amount"": 50}},
                {""productId"": 5, ""type"": 3, ""name"": ""small"", ""walletAmount"": {""currency"": ""7"", ""amount"": 10}},
                {""productId"": 6, ""type"": 3, ""name"": ""mid_sale"", ""walletAmount"": {""currency"": ""7"", ""amount"": 80},
                    ""config"": {""Label"": ""{hint_amount} on sale"", ""OfferConfig"": {""ReplacementSku"": ""mid""}}},
                {""productId"": 7, ""type"": 3, ""name"": ""lone_sale"", ""walletAmount"": {""currency"": ""7"", ""amount"": 20},
                    ""config"": {""OfferConfig"": {}}}]}";
            string offers = "{\"offers\": [{\"campaignKey\": \"sale\", \"productIds\": [6], \"durationSeconds\": 600}]}";
            using (var game = Start((GameServer.ProductsFileName, products), (GameServer.OffersFileName, offers)))
            {
                string[] labels = PlayListTests.Rows(game.Run("tap StoreButton", "wait 0.5", "screen"), "ProductRow")
                    .Select(row => row.Split('\n').First(line => line.Contains("ProductLabel:")).Trim()).ToArray();
                Assert.Equal(new[] { "ProductLabel: 10 HINTS", "ProductLabel: 80 ON SALE", "ProductLabel: 300 HINTS" }, labels);
            }
        }

        private static float HintWallet { get { return Spitfire.Persistence.Get<CommerceWallet>("commerce_hint_wallet", new CommerceWallet()).amount; } }

        [Fact]
        public void AFailedVerificationTakesTheHintCreditBack()
        {
            using (var game = Start())
            {
                // The wallet is credited with the pack's 25 hints before the server answers. A
                // rejected receipt must remove them again.
                CommerceProduct product = Spitfire.Commerce.HintProducts.First(p => p.name == "wb_hp_s");
                float wallet = HintWallet;
                bool? verified = null;
                Spitfire.Commerce.VerifyHintInAppPurchase(product, "bm90IGEgcmVjZWlwdA==", "GPA.0", 99, "USD", 1, ok => verified = ok);
                Assert.Equal(wallet + 25, HintWallet);

                game.Run("wait 1");
                Assert.False(verified);
                Assert.Equal(wallet, HintWallet);
                Assert.Contains("invalid receipt", game.Log);
            }
        }

        [Fact]
        public void PurchaseHistorySumsTheSpendFromTheLocalPriceTable()
        {
            using (var game = Start())
            {
                ServerState state = GameServer.Current.ReadState();
                // Three names cost 0.99 in the local table and hint_pack_3 costs 9.99, giving 3 ×
                // 0.99 + 9.99 = 12.96. unknown_pack is not in the table and is only logged.
                foreach (string name in new[] { "wb_hp_s", "hint_pack_1", "wb_hp_s_sale", "hint_pack_3", "unknown_pack" })
                {
                    state.accounts.Single().purchases.Add(new PurchaseRecord { productName = name });
                }
                // The purchases are written straight into the server's state file, so the history
                // request reads them back.
                File.WriteAllText(GameServer.Current.StatePath, JsonConvert.SerializeObject(state));

                Spitfire.Commerce.RequestPurchaseHistory();
                game.Run("wait 1");
                Assert.Equal(3 * 0.99f + 9.99f, Singleton<UserProperties>.Instance.GrossSpendUsd, 3);
                Assert.Contains("Didn't find purchased product: unknown_pack", game.Log);
            }
        }

        [Fact]
        public void AFailedPurchaseShowsAMessageByItsReason()
        {
            using (var game = Start())
            {
                string generic = "Message: SOMETHING WENT WRONG. PLEASE TRY AGAIN LATER.";
                string verification = "Message: VERIFICATION FAILED. PLEASE CONTACT OUR SUPPORT.";
                var cases = new (PurchaseFailureReason? reason, string message)[]
                {
                    (null, null), (PurchaseFailureReason.ExistingPurchasePending, null), (PurchaseFailureReason.UserCancelled, null),
                    (PurchaseFailureReason.DuplicateTransaction, null), (PurchaseFailureReason.Unknown, null),
                    (PurchaseFailureReason.SignatureInvalid, verification), (PurchaseFailureReason.PurchasingUnavailable, generic),
                    (PurchaseFailureReason.ProductUnavailable, generic), (PurchaseFailureReason.PaymentDeclined, generic),
                };
                // Starting and after each case, ten seconds pass so an earlier snackbar is gone
                // before the next check.
                game.Run("wait 10");
                foreach ((PurchaseFailureReason? reason, string message) in cases)
                {
                    // A failed result is published directly on the broker, without going through
                    // the store.
                    MessageBroker.Default.Publish(new PurchaseResult(false, null, reason));
                    string screen = game.Run("wait 0.2", "screen");
                    // A null message means the reason must show no snackbar at all.
                    Assert.True(message == null ? !screen.Contains("snackbar") : screen.Contains(message), reason + ": " + screen);
                    game.Run("wait 10");
                }
            }
        }
    }
}
