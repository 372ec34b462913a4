/*
 * Redraws sourceImage's sprite as a custom canvas quad that stretches vertically and blurs
 * according to how far the object moved on its local y axis since the last frame. Start builds the
 * quad from the sprite's texture rectangle, creates a material copy and fills two tables of random
 * noise offsets. Update measures the vertical movement, turns it into a blur size capped at 15,
 * resizes the quad and its UVs, and feeds the material the blur width and the next noise values.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Syreza
{
	public class MotionBlurSprite : MonoBehaviour
	{
		public Material motionBlurMaterial;
		private Material materialInstance;

		public Image sourceImage;
		private CanvasRenderer canvasMesh;

		private Vector3 previousPosition;

		private float pixelSize;
		private float blurSize;

		private int temporalIndexY = 0;
		private int temporalIndexX = 0;
		private float[] temporalAAListY;
		private float[] temporalAAListX;

		UIVertex[] uiVertices;
		float texelSize;
		float quadStartWidth;
		float quadStartHeight;
		float uvSize;
		Vector2 uvMin;
		Vector2 uvMax;

		Vector3 centerPoint;

		// Use this for initialization
		void Start()
		{
			canvasMesh = GetComponent<CanvasRenderer>();
			GenerateMesh();

			// Seeding 50 units above the start position means the first Update sees a delta of -50
			// and a blur size of 6.25.
			previousPosition = gameObject.transform.localPosition + new Vector3(0.0f, 50.0f, 0.0f);

			// The tables have lengths 64 and 63, which share no factor. The indices wrap with
			// modulo, so the pair of noise offsets only repeats after 64 × 63 = 4032 frames.
			temporalAAListY = new float[64];
			temporalAAListX = new float[63];
			temporalIndexX = 0;
			temporalIndexY = 0;

			Random.Range(0.0f, 0.0f);
			for (int i = 0; i < temporalAAListY.Length; i++)
			{
				temporalAAListY[i] = Random.value;
			}

			Random.Range(0.0f, 0.0f);
			for (int i = 0; i < temporalAAListX.Length; i++)
			{
				temporalAAListX[i] = Random.value;
			}
		}

		void OnDestroy()
		{
			Destroy(materialInstance);
		}

		// Update is called once per frame
		void Update()
		{

			Vector3 positionDelta = gameObject.transform.localPosition - previousPosition;
			previousPosition = gameObject.transform.localPosition;

			// Uses one eighth of the vertical movement in local units. For example, a 40-unit move
			// gives 5, and a 200-unit move gives 25, which is clamped to 15. Horizontal movement
			// is ignored.
			blurSize = Mathf.Abs(positionDelta.y * 0.125f);

			if (blurSize > 15.0f)
				blurSize = 15.0f;

			UpdateMeshWithBlurSize();

			// texelSize converts the blur width to UV units. For example, blurSize 8 on a
			// 1024-pixel-high texture gives 8/1024.
			materialInstance.SetFloat("_PixelSize", blurSize * texelSize);
			materialInstance.SetFloat("_NoiseOffset", temporalAAListY[temporalIndexY]);
			materialInstance.SetFloat("_NoiseOffsetX", temporalAAListX[temporalIndexX]);

			temporalIndexY = (temporalIndexY + 1) % temporalAAListY.Length;
			temporalIndexX = (temporalIndexX + 1) % temporalAAListX.Length;
		}

		/// <summary>
		/// This must run before Update, because it creates uiVertices, materialInstance and the
		/// size and UV values Update reads. It also needs sourceImage to have a sprite.
		/// </summary>
		private void GenerateMesh()
		{
			uiVertices = new UIVertex[4];
			int vertexCount = 0;

			Sprite mySprite = sourceImage.sprite;

			Rect rectInfo = mySprite.textureRect;
			float textureWidth = mySprite.texture.width;
			float textureHeight = mySprite.texture.height;

			texelSize = 1.0f / textureHeight;
			float scaleFactor = 1.0f;
			// scaleFactor is 1, so extraUVSize below comes out as zero and the initial quad
			// matches the preferred size exactly.
			quadStartHeight = sourceImage.preferredHeight * 0.5f * scaleFactor;
			quadStartWidth = sourceImage.preferredWidth * 0.5f;

			Color32 noFlash = new Color32(255, 255, 255, 255);

			// The UVs are the sprite's pixel rectangle divided by the full texture size, so a
			// sprite in an atlas maps to its own region.
			uvMin = new Vector2(rectInfo.xMin / textureWidth, (rectInfo.yMin / textureHeight));
			uvMax = new Vector2(rectInfo.xMax / textureWidth, rectInfo.yMax / textureHeight);
			uvSize = uvMax.y - uvMin.y;
			float extraUVSize = 0.5f * (uvSize * scaleFactor - uvSize);

			RectTransform t = GetComponent<RectTransform>();
			centerPoint = new Vector3(t.rect.center.x, t.rect.center.y, 0.0f);

			Vector3 topLeft = new Vector3(-quadStartWidth, quadStartHeight, -1.0f) + centerPoint;
			Vector3 topRight = new Vector3(quadStartWidth, quadStartHeight, -1.0f) + centerPoint;
			Vector3 bottomLeft = new Vector3(-quadStartWidth, -quadStartHeight, -1.0f) + centerPoint;
			Vector3 bottomRight = new Vector3(quadStartWidth, -quadStartHeight, -1.0f) + centerPoint;

			UIVertex vertex = UIVertex.simpleVert;

			// This is the sprite's vertical UV range widened by one texel on each side, stored in
			// uv1 of every vertex.
			Vector2 uvVerticalBounds = new Vector2(rectInfo.yMin / textureHeight - texelSize, rectInfo.yMax / textureHeight + texelSize);

			vertex.position = topLeft;
			vertex.uv0 = new Vector2(uvMin.x, uvMax.y + extraUVSize);
			vertex.uv1 = uvVerticalBounds;
			vertex.color = noFlash;
			uiVertices[vertexCount++] = vertex;

			vertex = UIVertex.simpleVert;
			vertex.position = topRight;
			vertex.uv0 = new Vector2(uvMax.x, uvMax.y + extraUVSize);
			vertex.uv1 = uvVerticalBounds;
			vertex.color = noFlash;
			uiVertices[vertexCount++] = vertex;

			vertex = UIVertex.simpleVert;
			vertex.position = bottomRight;
			vertex.uv0 = new Vector2(uvMax.x, uvMin.y - extraUVSize);
			vertex.uv1 = uvVerticalBounds;
			vertex.color = noFlash;
			uiVertices[vertexCount++] = vertex;

			vertex = UIVertex.simpleVert;
			vertex.position = bottomLeft;
			vertex.uv0 = new Vector2(uvMin.x, uvMin.y - extraUVSize);
			vertex.uv1 = uvVerticalBounds;
			vertex.color = noFlash;
			uiVertices[vertexCount++] = vertex;


			canvasMesh.Clear();
			canvasMesh.SetVertices(uiVertices, vertexCount);
			// A per-object material copy lets each sprite set its own blur parameters; OnDestroy
			// releases it.
			materialInstance = new Material(motionBlurMaterial);
			canvasMesh.SetMaterial(materialInstance, mySprite.texture);
		}

		void UpdateMeshWithBlurSize()
		{
			// This is the height scale of the quad. For example, quadStartHeight 100 gives 2 with
			// no motion and 2.3 at the cap of 15, so the quad is always at least twice the
			// preferred height.
			float extraQuadSize = (quadStartHeight + blurSize) / (quadStartHeight) * 2.0f;

			// Extra padding used for changing uvs
			float extraUVSize = 0.5f * (uvSize * extraQuadSize - uvSize);

			// The UV span grows to uvSize times the same factor around its center, so the texture
			// keeps its scale on the taller quad. For example, uvSize 0.25 at factor 2 adds 0.125
			// above and below. Only positions and uv0 change here; uv1 and the colors set in
			// GenerateMesh stay as they are.
			uiVertices[0].position = new Vector3(-quadStartWidth, quadStartHeight * extraQuadSize, -1.0f) + centerPoint;
			uiVertices[0].uv0 = new Vector2(uvMin.x, uvMax.y + extraUVSize);

			uiVertices[1].position = new Vector3(quadStartWidth, quadStartHeight * extraQuadSize, -1.0f) + centerPoint;
			uiVertices[1].uv0 = new Vector2(uvMax.x, uvMax.y + extraUVSize);

			uiVertices[2].position = new Vector3(quadStartWidth, -quadStartHeight * extraQuadSize, -1.0f) + centerPoint;
			uiVertices[2].uv0 = new Vector2(uvMax.x, uvMin.y - extraUVSize);

			uiVertices[3].position = new Vector3(-quadStartWidth, -quadStartHeight * extraQuadSize, -1.0f) + centerPoint;
			uiVertices[3].uv0 = new Vector2(uvMin.x, uvMin.y - extraUVSize);

			canvasMesh.SetVertices(uiVertices, 4);
		}
	}
}
