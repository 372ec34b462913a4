/*
 * Blurs a snapshot of the main camera view and shows it on a full-screen canvas quad. Start copies
 * both blur materials, creates two quarter-resolution render textures and builds the quad.
 * CaptureAndBlurBackground renders Camera.main into the first texture, binds it to the quad and
 * runs AnimateBlur. AnimateBlur passes the image back and forth through a horizontal and a
 * vertical pass for eight frames, then makes the CanvasGroup visible and interactive. AnimateOut
 * fades the group out over half a second and then stops it taking input.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Syreza
{

	public class FullScreenBlur : MonoBehaviour
	{
		// -- Inspector --
		[SerializeField]
		private Material blurMaterialHorizontal = null;
		[SerializeField]
		private Material blurMaterialVertical = null;

		// -- Private --
		// Hold instances of our blur material
		private Material blurMaterialHorizontalInstance;
		private Material blurMaterialVerticalInstance;
		// Rendered textures used in the blur process
		private RenderTexture renderTexture1;
		private RenderTexture renderTexture2;
		// The mesh to use in the blur process
		private CanvasRenderer canvasMesh;
		private CanvasGroup canvasGroup;

		void Start()
		{
			//Make sure we have a material
			if (blurMaterialHorizontal != null && blurMaterialVertical != null)
			{
				// The material copies, textures and mesh that the other methods use are only
				// created when both materials are assigned.
				blurMaterialHorizontalInstance = new Material(blurMaterialHorizontal);
				blurMaterialVerticalInstance = new Material(blurMaterialVertical);

				// Integer division drops any remainder. For example, a 1080x1920 screen gives
				// 270x480 textures.
				renderTexture1 = new RenderTexture(Screen.width / 4, Screen.height / 4, 0, RenderTextureFormat.ARGB32);
				renderTexture1.autoGenerateMips = false;
				renderTexture1.filterMode = FilterMode.Bilinear;
				renderTexture1.Create();

				renderTexture2 = new RenderTexture(Screen.width / 4, Screen.height / 4, 0, RenderTextureFormat.ARGB32);
				renderTexture2.autoGenerateMips = false;
				renderTexture2.filterMode = FilterMode.Bilinear;
				renderTexture2.Create();
				
				canvasGroup = GetComponent<CanvasGroup>();

				canvasMesh = GetComponent<CanvasRenderer>();
				GenerateMesh();

			}
		}

		void OnDestroy()
		{
			Destroy(blurMaterialHorizontalInstance);
			Destroy(blurMaterialVerticalInstance);
			Destroy(renderTexture1);
			Destroy(renderTexture2);
		}

		public void CaptureAndBlurBackground()
		{
			// renderTexture1 is the quad's texture, and both the capture and every final vertical
			// pass write into it, so the quad ends up showing the blurred result.
			canvasMesh.SetMaterial(GetComponent<Renderer>().material, renderTexture1);

			renderTexture1.DiscardContents();

			// The target is cleared after the manual render so the main camera draws to the screen
			// again.
			Camera.main.targetTexture = renderTexture1;
			Camera.main.Render();
			Camera.main.targetTexture = null;

			BlurTexture();
		}

		public void BlurTexture()
		{
			StartCoroutine(AnimateBlur(8));
		}

		IEnumerator AnimateBlur(int stepCount)
		{
			// Animate blur in
			float horizontalPixelSize = 1.0f / renderTexture1.width;
			float verticalPixelSize = 1.0f / renderTexture1.height;

			for (int i = 0; i < stepCount; i++)
			{

				blurMaterialHorizontalInstance.SetFloat("_PixelSize", horizontalPixelSize);
				blurMaterialVerticalInstance.SetFloat("_PixelSize", verticalPixelSize);


				// The horizontal pass writes into renderTexture2 and the vertical pass writes back
				// into renderTexture1. DiscardContents marks each target's old pixels as not
				// needed before it is overwritten.
				renderTexture2.DiscardContents();
				Graphics.Blit(renderTexture1, renderTexture2, blurMaterialHorizontalInstance);

				renderTexture1.DiscardContents();
				Graphics.Blit(renderTexture2, renderTexture1, blurMaterialVerticalInstance);

				horizontalPixelSize *= 1.33f;
				verticalPixelSize *= 1.33f;

				// One step runs per frame, so the blur builds up over stepCount frames.
				yield return null;
			}

			// The overlay only becomes visible and starts catching input after the last step.
			canvasGroup.alpha = 1.0f;
			canvasGroup.interactable = true;
			canvasGroup.blocksRaycasts = true;
		}

		public void AnimateOut()
		{
			StartCoroutine(AnimateOutBlur(0.5f));
		}

		IEnumerator AnimateOutBlur(float duration)
		{
			// The curve runs from alpha 1 at time 0 to alpha 0 at duration, with eased ends.
			AnimationCurve animationCurve = AnimationCurve.EaseInOut(0.0f, 1.0f, duration, 0.0f);

			float time = 0.0f;

			while (time < duration)
			{
				time += Time.deltaTime;
				canvasGroup.alpha = animationCurve.Evaluate(time);

				yield return null;
			}

			// Input stays blocked until the fade has finished.
			canvasGroup.interactable = false;
			canvasGroup.blocksRaycasts = false;
		}

		private void GenerateMesh()
		{
			// Builds a screen-sized quad centered on the local origin. Vertices go clockwise from
			// the top left, UVs span the whole texture, and opaque white leaves the texture
			// untinted.
			UIVertex[] uiVertices = new UIVertex[4];
			int vertexCount = 0;

			float startHeight = Screen.height * 0.5f;
			float startWidth = Screen.width * 0.5f;

			Color32 noFlash = new Color32(255, 255, 255, 255);

			Vector3 topLeft = new Vector3(-startWidth, startHeight, 0);
			Vector3 topRight = new Vector3(startWidth, startHeight, 0);
			Vector3 bottomLeft = new Vector3(-startWidth, -startHeight, 0);
			Vector3 bottomRight = new Vector3(startWidth, -startHeight, 0);

			UIVertex vertex = UIVertex.simpleVert;

			vertex.position = topLeft;
			vertex.uv0 = new Vector2(0.0f, 1.0f);
			vertex.color = noFlash;
			uiVertices[vertexCount++] = vertex;

			vertex = UIVertex.simpleVert;
			vertex.position = topRight;
			vertex.uv0 = new Vector2(1.0f, 1.0f);
			vertex.color = noFlash;
			uiVertices[vertexCount++] = vertex;

			vertex = UIVertex.simpleVert;
			vertex.position = bottomRight;
			vertex.uv0 = new Vector2(1.0f, 0.0f);
			vertex.color = noFlash;
			uiVertices[vertexCount++] = vertex;

			vertex = UIVertex.simpleVert;
			vertex.position = bottomLeft;
			vertex.uv0 = new Vector2(0.0f, 0.0f);
			vertex.color = noFlash;
			uiVertices[vertexCount++] = vertex;


			canvasMesh.Clear();
			canvasMesh.SetVertices(uiVertices, vertexCount);
		}
	}
}
