// MainScene's the store view, its products and share buttons, the billing and purchase managers,
// and the sale badge (on the main view's store button and on offer rows).
using System.Reflection;
using Fenlera;
using Syreza;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public static class StoreView
    {
        public static void Build(MainUi ui)
        {
            // This must run before the IAP manager is made. The names must match IAPManager's
            // private static fields, because GetField returns null for a missing one and SetValue
            // then throws.
            ForgetBillingConnection();
            WBIAPManager iap = SceneKit.Make<WBIAPManager>("IAPManager");
            ProductConfigManager configs = SceneKit.Make<ProductConfigManager>("ProductConfigManager");
            SceneKit.Make<PurchaseCompleteHandler>("PurchaseCompleteHandler");

            SaleBadgeController badge = SaleBadge();
            // Loads of "Prefabs/SaleBadge" get the badge built here. The sprite factory makes a
            // new blank 64×64 sprite, pivoted at its bottom-left, each time it is called.
            Resources.Register("Prefabs/SaleBadge", () => badge.gameObject);
            Resources.Register("Sprites/SaleBadge", () => Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), Vector2.zero));

            WBViewController view = SceneKit.View("StoreView", ui.Views, WBViewController.ScreenName.Store, true);
            StoreController store = view.gameObject.AddComponent<StoreController>();
            Transform t = view.transform;
            SceneKit.Localized(SceneKit.Button("CloseButton", t, ui.Navigation, "Pop", "CLOSE"), "close");
            store.preloader = SceneKit.Localized(SceneKit.Label("Preloader", t, "LOADING", false), "loading").gameObject;
            store.contentView = (RectTransform)SceneKit.Make("Products", t).transform;
            store.shareView = (RectTransform)SceneKit.Make("ShareView", t).transform;
            store.shareText = SceneKit.Label("ShareText", store.shareView);
            SceneKit.Button("FacebookShareButton", store.shareView, store, "ShareOnFacebookAction", "FACEBOOK");
            store.twitterButton = SceneKit.Button("TwitterShareButton", store.shareView, store, "ShareOnTwitterAction", "TWITTER").gameObject;
            store.showShareView = true;
            // The row prefab gets the same badge object that is registered above.
            store.Set("productRowPrefab", ProductRow(badge)).Set("_iapManager", iap).Set("_productConfigManager", configs);

            // The main view must already have a StoreButton child, or Find returns null and this
            // line throws.
            ui.MainView.transform.Find("StoreButton").gameObject.AddComponent<SaleBadgeEnableController>().Set("ignoreUserHintAmount", true);
        }

        /// <summary>A start is a new process: the billing connection IAPManager keeps statically is gone.</summary>
        private static void ForgetBillingConnection()
        {
            foreach (string field in new[] { "StoreController", "StoreExtensionProvider" })
            {
                typeof(IAPManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
        }

        private static StoreProductController ProductRow(SaleBadgeController badge)
        {
            StoreProductController row = SceneKit.Prefab<StoreProductController>("ProductRow");
            row.gameObject.AddComponent<EventTrigger>();
            return row.Set("productLabel", SceneKit.Label("ProductLabel", row.transform))
                .Set("priceLabel", SceneKit.Label("PriceLabel", row.transform))
                .Set("saleBadgePrefab", badge);
        }

        private static SaleBadgeController SaleBadge()
        {
            SaleBadgeController badge = SceneKit.Prefab<SaleBadgeController>("SaleBadge");
            Transform t = badge.transform;
            RawImage image = SceneKit.Make<RawImage>("BadgeImage", t);
            ImageDownloader downloader = image.gameObject.AddComponent<ImageDownloader>().Set("targetImage", image);
            return badge.Set("badgeLabel", SceneKit.Label("BadgeLabel", t))
                .Set("image", image)
                .Set("imageDownloader", downloader)
                .Set("particles", SceneKit.Make<ParticleSystem>("Particles", t))
                .Set("stroke", SceneKit.Image("Stroke", t));
        }
    }
}
