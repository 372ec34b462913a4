// MainScene's settings, language and tutorial views, the header's settings button and the main
// view's tutorial on the first start.
using System;
using System.IO;
using Fenlera;
using Syreza;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Builds the views in code. The object names given here are the names that the tap, type and
    /// swipe commands look up.
    /// </summary>
    public static class SettingsViews
    {
        public static void Build(MainUi ui)
        {
            WBViewController settings = SceneKit.View("SettingsView", ui.Views, WBViewController.ScreenName.Settings, true);
            Transform t = settings.transform;
            SceneKit.Image("Background", t).gameObject.AddComponent<NightModeImage>();
            SceneKit.Localized(SceneKit.Label("Title", t), "settings");
            SceneKit.Localized(SceneKit.Button("CloseButton", t, ui.Navigation, "Pop", "CLOSE"), "close");

            Toggle sound = SceneKit.Make<Toggle>("SoundToggle", t);
            SceneKit.Localized(SceneKit.Label("Text", sound.transform), "sound");
            // The toggle's persistent value-changed event is wired to SetSoundToggle on a
            // SoundController added to the same object.
            SceneKit.Listen(sound, "m_OnValueChanged", sound.gameObject.AddComponent<SoundController>(), "SetSoundToggle");

            Button email = SceneKit.Button("EmailButton", t);
            email.gameObject.AddComponent<EmailSupportController>();
            SceneKit.Localized(SceneKit.Label("Text", email.transform), "email_us");

            Button language = SceneKit.Button("LanguageButton", t);
            Text languageText = SceneKit.Localized(SceneKit.Label("Text", language.transform), "language");
            // The text resizes to its content, and the flag is aligned to its right, so the flag
            // follows the label's length in each language.
            languageText.gameObject.AddComponent<ResizeWidthToText>();
            Image flag = SceneKit.Image("Flag", language.transform);
            flag.gameObject.AddComponent<Align>().rightOf = languageText.gameObject;
            language.gameObject.AddComponent<LanguageController>().Set("flag", flag);
            // The header flag's transform is passed on as the destination for the language view's
            // flag.
            Open(language, BuildLanguageView(ui, flag.transform));

            SceneKit.Button("HelpCenterButton", t).gameObject.AddComponent<HelpCenterButton>();
            // The QA label carries DestroyInProduction.
            SceneKit.Label("EnvironmentInfo", t, "QA").gameObject.AddComponent<DestroyInProduction>();

            Button header = SceneKit.Button("SettingsButton", ui.Header);
            SceneKit.Localized(SceneKit.Label("Text", header.transform), "settings");
            Open(header, settings);

            BuildTutorial(ui);
            // Built after the tutorial view, which TryShowTutorial can then open on the first
            // start.
            ui.MainView.gameObject.AddComponent<TryShowTutorial>();
        }

        /// <summary>A flag a language with level data; a tap picks it.</summary>
        private static ViewController BuildLanguageView(MainUi ui, Transform flagDestination)
        {
            WBViewController view = SceneKit.View("LanguageView", ui.Views, WBViewController.ScreenName.Language, true);
            view.gameObject.AddComponent<Animation>();
            SettingsLanguageController controller = view.gameObject.AddComponent<SettingsLanguageController>();
            controller.Set("canvasGroup", view.GetComponent<CanvasGroup>());
            controller.flagDestinationTransform = flagDestination;
            SceneKit.Localized(SceneKit.Label("Title", view.transform), "choose_language");
            foreach (string file in Directory.GetFiles(Path.Combine(Resources.Folder, "levels"), "*.json"))
            {
                string code = Path.GetFileNameWithoutExtension(file);
                // The registered sprite is the very object shown on the button, so loading by that
                // path returns the same sprite.
                var sprite = new Sprite { name = code };
                Resources.Register("Sprites/flags/" + code, () => sprite);
                Button flag = SceneKit.Button("Flag_" + code, view.transform);
                ((Image)flag.targetGraphic).sprite = sprite;
                flag.gameObject.AddComponent<LanguageFlag>().language = Enum.Parse<LanguageType>(code);
                FlagTap tap = flag.gameObject.AddComponent<FlagTap>();
                tap.languageView = controller;
                SceneKit.OnClick(flag, tap, "Tap");
            }
            return view;
        }

        /// <summary>Three pages in a paging scroll view, the page dots and the header that follows the page.</summary>
        private static void BuildTutorial(MainUi ui)
        {
            WBViewController view = SceneKit.View("TutorialView", ui.Views, WBViewController.ScreenName.Tutorial);
            Transform t = view.transform;
            Text header = SceneKit.Localized(SceneKit.Label("Header", t), "intro_1h");

            ScrollRect scroll = SceneKit.Make<ScrollRect>("Pages", t);
            var content = (RectTransform)SceneKit.Make("Content", scroll.transform).transform;
            scroll.content = content;
            // Pages use the keys intro_1 to intro_3, and the header starts at intro_1h. The dot
            // count follows pages.Length.
            var pages = new RectTransform[3];
            for (int i = 0; i < pages.Length; i++)
            {
                pages[i] = (RectTransform)SceneKit.Make("Page" + (i + 1), content).transform;
                // Each page matches the scroll view's size, so one page fills the viewport.
                pages[i].gameObject.AddComponent<MatchRectTransformDimensions>().sourceRectTransform = (RectTransform)scroll.transform;
                SceneKit.Localized(SceneKit.Label("Text", pages[i]), "intro_" + (i + 1)).GetComponent<LocalizedString>().Set("caps", false);
            }
            PagingScrollViewHandler paging = scroll.gameObject.AddComponent<PagingScrollViewHandler>();
            paging.Set("scrollRect", scroll).Set("parentRect", scroll.transform)
                .Set("scrollViewContent", content).Set("views", pages);
            // Press and release on the scroll view are forwarded to the paging handler.
            SceneKit.Trigger(scroll.gameObject, EventTriggerType.PointerDown, paging, "OnTouchDown");
            SceneKit.Trigger(scroll.gameObject, EventTriggerType.PointerUp, paging, "OnTouchUp");

            PageIndicatorController indicator = SceneKit.Make<PageIndicatorController>("PageIndicator", t);
            var dots = new Image[pages.Length];
            for (int i = 0; i < dots.Length; i++)
            {
                Button dot = SceneKit.Button("PageDot", indicator.transform);
                dots[i] = (Image)dot.targetGraphic;
                PageDot page = dot.gameObject.AddComponent<PageDot>();
                page.pages = paging;
                // Page numbers are zero-based.
                page.page = i;
                SceneKit.OnClick(dot, page, "Tap");
            }
            indicator.Set("m_dots", dots);

            TutorialController tutorial = view.gameObject.AddComponent<TutorialController>();
            tutorial.header = header;
            tutorial.Set("scrollView", paging).Set("pageIndicator", indicator);
        }

        private static void Open(Button button, ViewController view)
        {
            PushView push = button.gameObject.AddComponent<PushView>();
            push.view = view;
            SceneKit.OnClick(button, push, "Push");
        }
    }

    /// <summary>The scene's click call NavigationManager.Push(view).</summary>
    public class PushView : MonoBehaviour
    {
        public ViewController view;

        public void Push()
        {
            Singleton<NavigationManager>.Instance.Push(view);
        }
    }

    /// <summary>The scene's click call SettingsLanguageController.SetLanguage(flag) on a flag.</summary>
    public class FlagTap : MonoBehaviour
    {
        public SettingsLanguageController languageView;

        public void Tap()
        {
            languageView.SetLanguage(GetComponent<LanguageFlag>());
        }
    }

    /// <summary>The scene's click call PagingScrollViewHandler.SlideToPage(page) on a page dot.</summary>
    public class PageDot : MonoBehaviour
    {
        public PagingScrollViewHandler pages;
        public int page;

        public void Tap()
        {
            pages.SlideToPage(page);
        }
    }
}
