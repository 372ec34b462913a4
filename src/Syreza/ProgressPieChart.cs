/*
 * Shows the player's total progress as a radial fill and a percentage label, animating from the
 * last value shown to the new one. It refreshes one second after being enabled or after a
 * user-state response, and immediately when the language changes.
 */
using System.Collections;
using Fenlera;
using UnityEngine;
using UnityEngine.UI;

namespace Syreza
{
	public class ProgressPieChart : MonoBehaviourBase
	{
		public Image fillImage;
		public Text infoText;
		public float animationDuration = 1.0f;

		private float currentValue;

		#region Lifecycle

		private void Start()
		{
			Singleton<Localization>.Instance.LocalizationChanged += OnLocalizationChanged;
		}

		private void OnDestroy()
		{
			if (Singleton<Localization>.Instance != null) {
				Singleton<Localization>.Instance.LocalizationChanged -= OnLocalizationChanged;
			}
		}

		void OnEnable() {
			Invoke(SetPieValues, 1.0f);
		}

		void OnDisable() {
			StopAllCoroutines();
		}

		#endregion Lifecycle

		#region Chart update

		private void OnLocalizationChanged(Language _) {
			SetPieValues();
		}

		private void SetPieValues() {
			// The progress is treated as a percentage from 0 to 100. For example, 75 gives a
			// fillAmount of 0.75 and the label "75%".
			SetValue(Singleton<UserProperties>.Instance.playerProgress.GetTotalProgress(), true);
		}

		private void SetValue(float value, bool animated) {

			if (animated) {
				// The animation starts only while IsActivated reports true. Otherwise the update
				// is dropped and currentValue keeps its old value.
				if(gameObject.IsActivated()) {
					StartCoroutine(AnimateToValue(value));
				}
			} else {
				UpdateChartWithCurrentValue(value);
			}
		}

		private IEnumerator AnimateToValue(float targetValue) {
			// The curve eases from currentValue at time 0 to the target at animationDuration.
			// currentValue changes only at the end, so an interrupted animation restarts from the
			// older value.
			AnimationCurve animationCurve = AnimationCurve.EaseInOut(0.0f, currentValue, animationDuration, targetValue);
			float time = 0;
			while (time < animationDuration) {
				time += Time.deltaTime;
				float value = animationCurve.Evaluate(time);
				UpdateChartWithCurrentValue(value);
				yield return null;
			}
			// make sure we are displaying the correct value when we have finished
			currentValue = targetValue;
			UpdateChartWithCurrentValue(currentValue);
		}

		private void UpdateChartWithCurrentValue(float value) {
			SetTextValue(value);
			SetFillValue(value);
		}

		private void SetTextValue(float value) {
			infoText.text = string.Format("{0:0}%", value);
		}

		private void SetFillValue(float value) {
			fillImage.fillAmount = value * 0.01f;
		}

		public void OnUserStateRead(StateResponse response) {
			Invoke(SetPieValues, 1.0f);
		}
		#endregion Chart update
	}
}
