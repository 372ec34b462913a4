// MainScene's components that only animate or decorate, where the game's scene places them: the
// spinner of the sync indicator, the canvas whose sorting layer changes, the background gradient,
// the blur behind modals, the particles sized to the views, the header's candy cane, the divider,
// the floating and randomly paced decorations, the motion-blurred sprite and the validation
// feedback of the campaign form's fields. (The previews' camera is with the lists.)
using Syreza;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class Decorations
    {
        public static void Build(MainUi ui)
        {
            Camera camera = SceneKit.Make<Camera>("Main Camera");
            // The tag lets Camera.main find this camera.
            camera.tag = "MainCamera";
            ui.Canvas.gameObject.AddComponent<ChangeSortingLayerOnStart>().Set("sortingLayer", "UI");
            ui.Views.gameObject.AddComponent<ScreenSpaceAdjuster>();

            // The path depends on the names MainScene.BuildManagers gives the indicator and its
            // preloader label.
            SceneKit.Image("Spinner", ui.Canvas.Find("ServerSyncIndicator/SyncPreloader")).gameObject.AddComponent<AutoRotation>().speed = new Vector3(0f, 0f, -180f);

            GameObject background = SceneKit.Make("Background", ui.Canvas);
            // Placed first so the gradient draws behind everything else on the canvas.
            background.transform.SetAsFirstSibling();
            background.AddComponent<MeshRenderer>().material = new Material(Shader.Find("UI/Gradient"));
            GradientMesh gradient = background.AddComponent<GradientMesh>();
            gradient.gradientTopColor = new Color32(16, 46, 52, 255);
            gradient.gradientBottomColor = new Color32(12, 33, 38, 255);

            FullScreenBlur blur = SceneKit.Make<FullScreenBlur>("Blur", ui.Canvas);
            // The blur starts fully transparent.
            blur.gameObject.AddComponent<CanvasGroup>().alpha = 0f;
            blur.gameObject.AddComponent<CanvasRenderer>();
            blur.gameObject.AddComponent<MeshRenderer>().material = new Material(Shader.Find("UI/Default"));
            blur.Set("blurMaterialHorizontal", new Material(Shader.Find("Blur/Horizontal")))
                .Set("blurMaterialVertical", new Material(Shader.Find("Blur/Vertical")));

            SceneKit.Make<ParticleSystem>("Hearts", ui.MainView.transform).gameObject.AddComponent<HeartParticles>();

            CandyCaneActivator candyCane = SceneKit.Make<CandyCaneActivator>("CandyCane", ui.Header);
            candyCane.Set("topRect", (RectTransform)ui.Header);

            Divider divider = SceneKit.Make<Divider>("Divider", ui.MainView.transform);
            divider.divideIconPulsator = SceneKit.Image("DividerIcon", divider.transform);
            divider.parent = (RectTransform)ui.MainView.transform;

            GameObject cloud = SceneKit.Make("Cloud", background.transform);
            cloud.AddComponent<RandomLocalPositionAnimator>();
            Animation idle = cloud.AddComponent<Animation>();
            idle.AddClip(new AnimationClip { name = "Idle", length = 2f, wrapMode = WrapMode.Loop }, "Idle");
            // Each cloud's idle speed is picked between 0.8 and 1.2.
            cloud.AddComponent<RandomAnimationSpeedSetter>().Set("m_minSpeed", 0.8f).Set("m_maxSpeed", 1.2f);
            idle.Play("Idle");

            MotionBlurSprite blurred = SceneKit.Make<MotionBlurSprite>("Logo", ui.MainView.transform);
            blurred.gameObject.AddComponent<CanvasRenderer>();
            blurred.sourceImage = SceneKit.Image("LogoImage", blurred.transform);
            blurred.sourceImage.sprite = new Sprite { texture = new Texture2D(256, 128) };
            blurred.motionBlurMaterial = new Material(Shader.Find("UI/MotionBlur"));

            // This runs last in MainScene.Build, after CampaignViews has made the form alert. The
            // search includes inactive prefabs.
            foreach (Fenlera.NativeInputField field in SceneKit.PrefabHolder.GetComponentsInChildren<Fenlera.NativeInputField>(true))
            {
                // Only the campaign form's fields get validation feedback, which colours their
                // text.
                if (field.GetComponentInParent<CampaignFormAlertView>(true) != null)
                {
                    field.gameObject.AddComponent<NativeInputFieldValidationFeedback>()
                        .Set("m_validationGraphic", field.textComponent)
                        .Set("m_useColorFeedback", true);
                }
            }
        }
    }
}
