// MainScene's the pack list and the level list (their table views, cells and previews).
using Syreza;
using Tacticsoft;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class ListViews
    {
        public static void Build(MainUi ui)
        {
            SceneKit.Make<IconsManager>("IconsManager");
            // The preview atlas is built before the lists whose level cells show previews.
            BuildBoardPreview();

            WBViewController packs = SceneKit.View("PackListView", ui.Views, WBViewController.ScreenName.PackList);
            packs.gameObject.AddComponent<LevelPackDataSource>().Set("tableView", Table("PackTable", packs.transform)).Set("packCellPrefab", PackCell());

            WBViewController levels = SceneKit.View("LevelListView", ui.Views, WBViewController.ScreenName.LevelList);
            levels.gameObject.AddComponent<LevelDataSource>().Set("tableView", Table("LevelTable", levels.transform)).Set("levelCellPrefab", LevelCell());
        }

        private static TableView Table(string name, Transform parent)
        {
            return SceneKit.Make<TableView>(name, parent);
        }

        private static GameObject Cell(string name, float height)
        {
            GameObject cell = SceneKit.Prefab(name);
            ((RectTransform)cell.transform).sizeDelta = new Vector2(640f, height);
            // One Image serves as both the button's target graphic and the cell background that
            // LevelCell reads.
            cell.AddComponent<Button>().targetGraphic = cell.AddComponent<Image>();
            cell.AddComponent<CanvasGroup>();
            cell.AddComponent<ThemedGroup>();
            return cell;
        }

        private static LockIcon Lock(Transform cell)
        {
            LockIcon icon = SceneKit.Make<LockIcon>("Lock", cell);
            icon.Set("m_label", SceneKit.Localized(SceneKit.Label("Locked", icon.transform, "LOCKED"), "locked"));
            return icon;
        }

        private static LevelPackCell PackCell()
        {
            GameObject go = Cell("PackCell", 100f);
            LevelPackCell cell = go.AddComponent<LevelPackCell>();
            cell.iconImage = SceneKit.Image("Icon", go.transform);
            cell.title = SceneKit.Label("Title", go.transform);
            cell.brain = SceneKit.Label("Brain", go.transform);
            cell.arrowAccessoryImage = SceneKit.Image("Arrow", go.transform);
            cell.lockAccessoryImage = Lock(go.transform);
            return cell;
        }

        private static LevelCell LevelCell()
        {
            GameObject go = Cell("LevelCell", 120f);
            LevelPreview preview = SceneKit.Make<LevelPreview>("Preview", go.transform);
            ((RectTransform)preview.transform).sizeDelta = new Vector2(100f, 100f);
            preview.gameObject.AddComponent<CanvasRenderer>();
            preview.gameObject.AddComponent<MeshRenderer>().material = new Material(Shader.Find("UI/Default"));
            return go.AddComponent<LevelCell>()
                .Set("m_titleText", SceneKit.Label("Title", go.transform))
                .Set("m_infoText", SceneKit.Label("Info", go.transform))
                .Set("m_levelPreview", preview)
                .Set("m_background", go.GetComponent<Image>())
                .Set("m_separator", SceneKit.Image("Separator", go.transform))
                .Set("m_arrowIcon", SceneKit.Image("Arrow", go.transform))
                .Set("m_lockIcon", Lock(go.transform));
        }

        /// <summary>The preview tile atlas: a camera rendering a canvas of letter tiles into a texture.</summary>
        private static void BuildBoardPreview()
        {
            BoardPreview preview = SceneKit.Make<BoardPreview>("BoardPreview");
            Camera camera = SceneKit.Make<Camera>("PreviewCamera", preview.transform);
            camera.gameObject.AddComponent<PreviewCameraController>();
            // A 512 by 512 target with 0 depth bits, so it has no depth buffer. The tile container
            // below is sized to match it.
            camera.targetTexture = new RenderTexture(512, 512, 0);
            Canvas canvas = SceneKit.Make<Canvas>("TileCanvas", preview.transform, false);
            RectTransform container = (RectTransform)SceneKit.Make("Tiles", canvas.transform).transform;
            container.sizeDelta = new Vector2(512f, 512f);
            GameObject tile = SceneKit.Prefab("PreviewTile");
            SceneKit.Label("Letter", tile.transform);
            preview.Set("m_previewCamera", camera).Set("m_tileCanvas", canvas).Set("m_tileContainer", container).Set("m_tileObject", tile);
        }
    }

    /// <summary>A row's lock icon; its label shows while the icon is enabled, so the screen marks locked rows.</summary>
    public class LockIcon : Image
    {
        [SerializeField]
        private Text m_label;

        private void OnEnable()
        {
            // The Locked label follows the icon's enabled state, so hiding the icon also hides the
            // text.
            m_label.enabled = true;
        }

        private void OnDisable()
        {
            m_label.enabled = false;
        }
    }
}
