using Fenlera;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/**
* A class used to generate a tile texture for Home screen - Level pack buttons
* In start we create the tile grid gameobjects - arbitrarily scaling them in order to generate a texture with the needed resolution
* and then we disable them in canvas so that they don't affect the game - then for each pack tile we pick a position in the grid and that
* is a quad in the puzzle icon.
*/
public class BoardPreview : Singleton<BoardPreview>
{
    [SerializeField]
    private Camera m_previewCamera;

    [SerializeField]
    private Canvas m_tileCanvas;

    [SerializeField]
    private RectTransform m_tileContainer;
    [SerializeField]
    private GameObject m_tileObject;

    private string m_tiles;

    private float m_scaleFactor = 1.0f;
    private RenderTexture m_levelPreviewRenderTexture;

    public Camera PreviewCamera { get { return m_previewCamera; } }

    private Localization m_localisation;
    void Awake()
    {
        m_levelPreviewRenderTexture = m_previewCamera.targetTexture;
    }

    // Use this for initialization
    void Start()
    {
        m_localisation = Localization.Instance;
        m_localisation.LocalizationChanged += OnLanguageChanged;

        LoadChars();
        SetSize(false);
    }

    void LoadChars()
    {
        string tiles = m_localisation.language.Chars;
        // Pads the character set with spaces up to 64 so the grid is square; with the full 64
        // characters, Init lays out an 8 x 8 grid. A set longer than 64 is kept as is, and then
        // the square root drops any characters past the largest square.
        for (int i = tiles.Length; i < 64; i++)
        {
            tiles += " ";
        }

        m_tiles = tiles; // Use this instead of the localization method, b/c in this scene it returns a "wrong" string
    }

    private void OnLanguageChanged(Language lang)
    {
        LoadChars();

        SetSize(false);
    }

    public void SetSize(bool sizeForPuzzle)
    {
        // Enable the camera and the canvas so that we can render the tile in 
        m_tileCanvas.gameObject.SetActive(true);
        m_previewCamera.gameObject.SetActive(true);

        m_scaleFactor = ScreenUtils.IsRetina() ? 2.0f : 1.0f;
        if (sizeForPuzzle)
        {
            m_scaleFactor *= 2.0f;
            // A puzzle-sized texture from an earlier call is destroyed before the next one is made.
            if (m_previewCamera.targetTexture != m_levelPreviewRenderTexture)
            {
                Destroy(m_previewCamera.targetTexture);
            }
            m_previewCamera.targetTexture = new RenderTexture(512 * (int)m_scaleFactor, 512 * (int)m_scaleFactor, 0);
        }
        else
        {
            // Releases whatever texture the camera held, and destroys one made earlier by a
            // puzzle-sized call, before the serialized level-preview texture is put back.
            RenderTexture old = m_previewCamera.targetTexture;
            m_previewCamera.targetTexture = null;
            old.Release();
            if (old != m_levelPreviewRenderTexture)
            {
                Destroy(old);
            }

            m_previewCamera.targetTexture = m_levelPreviewRenderTexture;

            // Only the width is compared, because both dimensions are always written together with
            // the same value.
            if (m_previewCamera.targetTexture.width != 512 * (int)m_scaleFactor)
            {
                m_previewCamera.targetTexture.width = 512 * (int)m_scaleFactor;
                m_previewCamera.targetTexture.height = 512 * (int)m_scaleFactor;
            }
        }
        // Half of the 512-pixel side times the scale, so one world unit maps to one texture pixel;
        // for example, retina at puzzle size gives 256 * 4 = 1024.
        m_previewCamera.orthographicSize = 256 * m_scaleFactor;

        // The tiles are rebuilt here because their size and font scaling depend on the scale
        // factor just computed.
        Init();

        // Move the tiles a bit so that they are centered in the texture
        var size = m_tileContainer.sizeDelta.x;
        // Shifts the container up and left by half its scaled size so that the grid is centered on
        // the camera.
        m_tileContainer.transform.localPosition = new Vector3(-size * 0.5f * m_scaleFactor, size * 0.5f * m_scaleFactor, 0.0f);

        m_previewCamera.Render();

        // Disable the camera and the canvas so that we don't have aliasing and bad texture!
        m_tileCanvas.gameObject.SetActive(false);
        m_previewCamera.gameObject.SetActive(false);
    }

    public void Init()
    {
        // The integer square root assumes the tile count is a perfect square, which LoadChars
        // gives for up to 64 characters.
        int n = (int)Mathf.Sqrt(m_tiles.Length);

        float size = m_tileContainer.sizeDelta.x * m_scaleFactor;

        // Delete previous
        var containerTransform = m_tileContainer.transform; // The transform of the parent object (Grid)
        List<GameObject> oldTiles = new List<GameObject>();
        foreach (Transform child in containerTransform)
        {
            oldTiles.Add(child.gameObject);
        }
        foreach (var go in oldTiles)
        {
            // Children are detached before DestroyImmediate so that the loop below builds a fresh
            // grid under an empty parent.
            go.transform.SetParent(null, false); // Detach them as children
        }
        oldTiles.ForEach(GameObject.DestroyImmediate); // Destroy them from Unity
        // Greek ("el") keeps its case; every other language shows its tiles in uppercase.
        bool shouldUpper = m_localisation.language.value != "el";

        float scale = 1.0f / n; // One tile size

        for (int i = 0; i < n; i++)
        {
            for (int j = 0; j < n; j++)
            {
                // Create Child object(!)
                var pos = new Vector3(j * size * scale, -i * size * scale, 0.0f);
                var go = Instantiate(m_tileObject, Vector3.zero, Quaternion.identity);
                var rt = (RectTransform)go.transform;

                rt.SetParent(containerTransform, false); // IMPORTANT! Must set parent WITHOUT retaining local position to initialised (0,0,0)
                rt.localPosition = pos;
                rt.sizeDelta = new Vector2(size * scale, size * scale);
                var text = go.GetComponentInChildren<Text>();
                // Integer scaling of the font keeps text proportional to the enlarged tiles; the
                // scale factor is always 1, 2 or 4.
                text.fontSize *= (int)m_scaleFactor;
                // Character
                if (shouldUpper)
                {
                    text.text = m_tiles.Substring(i * n + j, 1).ToUpper();
                }
                else
                {
                    text.text = m_tiles.Substring(i * n + j, 1);
                }
            }
        }
    }

    public Vector2[] GetUVsOfTile(string tile)
    {
        bool shouldUpper = m_localisation.language.value != "el";

        // Find the tile in grid by the id -> that tells where in the grid the tile is
        int id = shouldUpper ? m_tiles.IndexOf(tile.ToUpper()) : m_tiles.IndexOf(tile);

        int n = (int)Mathf.Sqrt(m_tiles.Length);
        float unitSize = 1.0f / n;
        int gridX = id % n;
        int gridY = id / n;

        var coords = new Vector2[4];
        // Row 0 is at the top, so V is flipped. On an 8 x 8 grid, id 9 gives (0.125, 0.875) as the
        // top-left corner.
        coords[0] = new Vector2(gridX * unitSize, 1.0f - (gridY * unitSize));
        coords[1] = coords[0] + new Vector2(unitSize, 0);
        // The corners are ordered top-left, top-right, bottom-left, bottom-right.
        coords[2] = coords[0] + new Vector2(0, -unitSize);
        coords[3] = coords[0] + new Vector2(unitSize, -unitSize);

        return coords;
    }
}
