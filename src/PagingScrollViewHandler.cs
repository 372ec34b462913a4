/*
 * Pages horizontally through a fixed set of full-width views. On enable, the content is sized to
 * hold all views side by side and reset to page 0. A touch down and touch up pair then becomes a
 * one-page step, animated over a quarter second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PagingScrollViewHandler : MonoBehaviour {
	[SerializeField] ScrollRect scrollRect;
	[SerializeField] RectTransform parentRect;
	[SerializeField] RectTransform scrollViewContent;
	[SerializeField] RectTransform[] views;

	Vector3 touchPosition;

	const float MinGestureDistance = 10;

	public int currentPage { get; private set; }
	public event Action<int> OnPageChanged;

	void OnEnable() {
		scrollViewContent.sizeDelta = new Vector2(parentRect.rect.size.x * views.Length, parentRect.rect.size.y);

		SetPage(0);
		scrollRect.content.localPosition = Vector3.zero;
	}

	public void OnTouchDown() {
		touchPosition = Input.mousePosition;
	}

	public void OnTouchUp() {
		ProcessGesture(Input.mousePosition.x - touchPosition.x);
	}

	void ProcessGesture(float distance) {
		// A drag under 10 pixels moves forward one page. A drag to the right moves back, and a
		// drag to the left moves forward.
		var pageStep = Math.Abs(distance) < MinGestureDistance ? 1 : distance > 0 ? -1 : 1;
		SlideToPage(currentPage + pageStep);
	}

	public void SlideToPage(int page) {
		// Pages outside 0 to views.Length - 1 are ignored. For page 2 with a 400-unit parent, the
		// target x is -800.
		if (page >= 0 && page < views.Length) {
			scrollRect.StopMovement();
			StopAllCoroutines();

			SetPage(page);
			StartCoroutine(MoveToPosition(new Vector3(-page * parentRect.rect.size.x, 0, 0)));
		}
	}

	void SetPage(int page) {
		currentPage = page;
		if (OnPageChanged != null) OnPageChanged(page);
	}

	IEnumerator MoveToPosition(Vector3 targetPosition) {
		const float duration = 0.25f;
		var time = 0f;
		// Eases from the content's current x, so an interrupted slide continues from where it
		// stopped.
		var animationCurve = AnimationCurve.EaseInOut(0, scrollRect.content.localPosition.x, duration, targetPosition.x);

		while (time < duration) {
			time += Time.deltaTime;
			scrollRect.content.localPosition = new Vector3(animationCurve.Evaluate(time), 0, 0);
			yield return new WaitForEndOfFrame();
		}
	}
}
