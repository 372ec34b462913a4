/*
 * Draws a small picture of a level's board into a CanvasRenderer as one textured quad per board
 * letter, taking UVs from the shared board preview. Question-mark tiles are skipped unless
 * allowed, and passing no level only clears the mesh.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LevelPreview : MonoBehaviour
{
    public Object tilePreview;

    [HideInInspector]
    public bool initialized = false;

    const string QUESTION_MARK = "?";

    private CanvasRenderer canvasMesh;
    private Material material;

    private void Awake()
    {
        canvasMesh = GetComponent<CanvasRenderer>();
        material = GetComponent<Renderer>().material;
        initialized = false;
    }

    public void ClearMesh()
    {
        canvasMesh.Clear();
    }

    public void SetTexture(RenderTexture texture)
    {
        GetComponent<MeshRenderer>().material.mainTexture = texture;
    }

    /// <summary>
    /// The board is scaled so its longer side fills the rect width and is centered horizontally,
    /// with rows running down from the top edge. In a 300-wide rect, a 4x3 board gets 75-wide cells
    /// with offset 0, and a 3-wide, 4-high board gets 75-wide cells with offset (300 - 225) / 2 =
    /// 37.5. The board string is read row by row at index y * Width + x, so it must hold at least
    /// Width * Height characters.
    /// </summary>
    public void InitializeLevelPreview(Level level = null, bool allowQuestionMark = false)
    {
        UIVertex[] vertices = null;
        int vertCount = 0;

        if (level != null)
        {
            BoardPreview boardPreview = Fenlera.Singleton<BoardPreview>.Instance;

            int highestAxis = Mathf.Max(level.Width, level.Height);
            float boardWidth = ((RectTransform)transform).sizeDelta.x;
            float cellSizeStep = 1.0f / highestAxis;
            float cellWidth = boardWidth * cellSizeStep;
            float horizontalDisplacement = (boardWidth - (cellWidth * level.Width)) * 0.5f;

            // Sized for every cell; vertCount tracks how many vertices were actually written once
            // skipped tiles are left out.
            vertices = new UIVertex[level.Height * level.Width * 4];

            for (int y = 0; y < level.Height; ++y)
            {
                for (int x = 0; x < level.Width; ++x)
                {
                    string tile = level.BoardString.Substring(y * level.Width + x, 1);
                    if (!allowQuestionMark && tile == QUESTION_MARK)
                    {
                        continue;
                    }

                    Vector3 v0 = new Vector3(horizontalDisplacement + x * boardWidth * cellSizeStep, boardWidth - y * boardWidth * cellSizeStep, 0.1f);
                    Vector3 v1 = v0 + new Vector3(cellWidth, 0, 0.1f);
                    Vector3 v2 = v0 + new Vector3(0, -cellWidth, 0.1f);
                    Vector3 v3 = v0 + new Vector3(cellWidth, -cellWidth, 0.1f);
                    Vector2[] uvs = boardPreview.GetUVsOfTile(tile);

                    // Corners are written top-left, top-right, bottom-right, bottom-left, so each
                    // quad winds around its edge.
                    UIVertex vert = UIVertex.simpleVert;
                    vert.position = v0;
                    vert.uv0 = uvs[0];
                    vertices[vertCount++] = vert;

                    vert = UIVertex.simpleVert;
                    vert.position = v1;
                    vert.uv0 = uvs[1];
                    vertices[vertCount++] = vert;

                    vert = UIVertex.simpleVert;
                    vert.position = v3;
                    vert.uv0 = uvs[3];
                    vertices[vertCount++] = vert;

                    vert = UIVertex.simpleVert;
                    vert.position = v2;
                    vert.uv0 = uvs[2];
                    vertices[vertCount++] = vert;
                }
            }
        }

        canvasMesh.Clear();

        if (level != null)
        {
            canvasMesh.SetVertices(vertices, vertCount);
            canvasMesh.SetMaterial(material, null);
        }

        initialized = true;
    }
}
