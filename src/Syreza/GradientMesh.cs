/*
 * Draws a screen-sized quad on its CanvasRenderer; the top edge uses gradientTopColor and the
 * bottom edge gradientBottomColor, so the colors blend vertically. SetGradientColor rebuilds it at
 * once. AnimateGradientTransition records start and target colors, and Update then blends toward
 * them each frame with an ease-in-out curve, rebuilding the mesh every frame until the duration
 * has passed.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Syreza
{
	[RequireComponent(typeof(CanvasRenderer))]
	public class GradientMesh : MonoBehaviour
	{
		// -- Public -- 
		public Color32 gradientTopColor;
		public Color32 gradientBottomColor;

		// -- Private --
		// Used for gradient transitions
		private Color32 startTopColor;
		private Color32 startBottomColor;
		private Color32 targetTopColor;
		private Color32 targetBottomColor;
		/// <summary>
		/// A negative value means no transition is running; AnimateGradientTransition sets it to 0
		/// to start one.
		/// </summary>
		private float transitionTime = -1.0f;
		private float transitionTimeTarget;
		// The mesh to use for the background
		private CanvasRenderer canvasMesh;

		void Start()
		{
			canvasMesh = GetComponent<CanvasRenderer>();
			GenerateGradient();
		}

		public void SetGradientColor(Color32 topColor, Color32 bottomColor)
		{
			// An active transition keeps running and overwrites these colors on its next Update.
			gradientTopColor = topColor;
			gradientBottomColor = bottomColor;

			GenerateGradient();
		}

		public void AnimateGradientTransition(Color32 newTopColor, Color32 newBottomColor, float time)
		{
			// Because the transition starts from the current colors, one begun mid-way continues
			// from the blend already on screen instead of jumping.
			startTopColor = gradientTopColor;
			startBottomColor = gradientBottomColor;

			targetTopColor = newTopColor;
			targetBottomColor = newBottomColor;
			transitionTimeTarget = time;

			transitionTime = 0.0f;
		}

		void Update()
		{
			if (transitionTime >= 0.0f)
			{
				transitionTime += Time.deltaTime;
				AnimationCurve curve = AnimationCurve.EaseInOut(0.0f, 0.0f, transitionTimeTarget, 1.0f);
				// A duration of zero or less jumps straight to the target and ends in that frame.
				// For example, duration 0.5 with 0.25 s frames gives t = 0.5 after the first frame
				// and t = 1 after the second, which also ends the transition.
				float t = transitionTimeTarget > 0.0f ? curve.Evaluate(transitionTime) : 1.0f;

				gradientTopColor = Color32.Lerp(startTopColor, targetTopColor, t);
				gradientBottomColor = Color32.Lerp(startBottomColor, targetBottomColor, t);

				GenerateGradient();

				if (transitionTime >= transitionTimeTarget)
				{
					transitionTime = -1.0f;
				}
			}
		}
		// The gradient background mesh
		private void GenerateGradient()
		{
			UIVertex[] uiVertices = new UIVertex[4];
			int vertexCount = 0;

			// Unlike a centered quad, this one spans from the local origin to (Screen.width,
			// Screen.height).
			Vector3 topLeft = new Vector3(0.0f, Screen.height, 0);
			Vector3 topRight = new Vector3(Screen.width, Screen.height, 0);
			Vector3 bottomLeft = new Vector3(0.0f, 0.0f, 0);
			Vector3 bottomRight = new Vector3(Screen.width, 0.0f, 0);

			UIVertex vertex = UIVertex.simpleVert;

			vertex.position = topLeft;
			vertex.uv0 = new Vector2(0.0f, 0.0f);
			vertex.color = gradientTopColor;
			uiVertices[vertexCount++] = vertex;

			vertex = UIVertex.simpleVert;
			vertex.position = topRight;
			vertex.uv0 = new Vector2(0.0f, 1.0f);
			vertex.color = gradientTopColor;
			uiVertices[vertexCount++] = vertex;

			vertex = UIVertex.simpleVert;
			vertex.position = bottomRight;
			vertex.uv0 = new Vector2(1.0f, 0.0f);
			vertex.color = gradientBottomColor;
			uiVertices[vertexCount++] = vertex;

			vertex = UIVertex.simpleVert;
			vertex.position = bottomLeft;
			vertex.uv0 = new Vector2(1.0f, 1.0f);
			vertex.color = gradientBottomColor;
			uiVertices[vertexCount++] = vertex;

			canvasMesh.Clear();
			canvasMesh.SetVertices(uiVertices, vertexCount);
			canvasMesh.SetMaterial(GetComponent<Renderer>().material, null);
		}
	}
}
