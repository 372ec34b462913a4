/*
 * Animates one flag in a language picker. AnimateIn fades its CanvasGroup in after a delay.
 * AnimateOut flies the flag onto a target flag, puts it back where Start recorded it and asks the
 * LanguageController to switch to this item's value. Start must have run before AnimateOut, or the
 * flag is restored to a default position and parent.
 */
using UnityEngine;
using System.Collections;

public class FlagItem : MonoBehaviour
{
	public string value;

	private Transform origParent;

	private Vector3 origPosition;

	private Vector3 origLocalPosition;

	public static float animationDuration = 0.1f;
	public static float animateToFlagDuration = 0.4f;

	[SerializeField] private LanguageController languageController;


	void Start()
	{
		origParent = transform.parent;
		origPosition = transform.position;
		origLocalPosition = transform.localPosition;
	}

	public void AnimateIn(float delay)
	{
		StartCoroutine(AnimateInWithDelay(delay));
	}

	public void AnimateOut(Transform flagTransform)
	{
		StartCoroutine(AnimateToFlagTransform(flagTransform));
	}

	private IEnumerator AnimateInWithDelay(float delay)
	{
		CanvasGroup canvasGroup = GetComponent<CanvasGroup>();

		canvasGroup.alpha = 0f;

		yield return new WaitForSeconds(delay);

		// Because the curve spans 0 to animationDuration, the elapsed seconds can be passed
		// straight to Evaluate. When the last frame overshoots the duration, Evaluate clamps the
		// value to 1.
		AnimationCurve animationCurve = AnimationCurve.EaseInOut(0f, 0f, animationDuration, 1f);

		float time = 0f;
		while (time < animationDuration)
		{
			time += Time.deltaTime;
			canvasGroup.alpha = animationCurve.Evaluate(time);
			yield return null;
		}
	}

	private IEnumerator AnimateToFlagTransform(Transform flagTransform)
	{
		float duration = animateToFlagDuration;
		// Passing true keeps the flag's world position while it leaves its list, so both curves
		// start from where it is on screen.
		transform.SetParent(flagTransform.parent, true);

		AnimationCurve animationCurveX = AnimationCurve.EaseInOut(0f, transform.position.x, duration, flagTransform.position.x);
		AnimationCurve animationCurveY = AnimationCurve.EaseInOut(0f, transform.position.y, duration, flagTransform.position.y);

		float time = 0f;
		while (time < duration)
		{
			time += Time.deltaTime;
			float posX = animationCurveX.Evaluate(time);
			float posY = animationCurveY.Evaluate(time);
			// Z is held at 0 for the whole flight.
			transform.position = new Vector3(posX, posY, 0f);
			yield return null;
		}

		// The parent is restored first, and then both the world and local positions are reset, so
		// the item is back in its slot before the language switch refreshes the UI.
		transform.SetParent(origParent, false);
		transform.position = origPosition;
		transform.localPosition = origLocalPosition;

		languageController.FlagAnimationDone(value);
	}
}
