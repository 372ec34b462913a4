/*
 * Shows one snackbar message. Init sets the text and Show activates the object. After holdDuration
 * seconds it deactivates, calls OnHide and destroys itself.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using Fenlera;
using UnityEngine;
using UnityEngine.UI;

namespace Syreza {
	public class SnackbarData {
		public string message;
		public SnackbarType type;
	}

	public class Snackbar : MonoBehaviour {
		[SerializeField] Text messageText;
		[Tooltip("Duration in seconds to show the notification")]
		[SerializeField] float holdDuration = 3f;
        
		public Action OnHide;

		public string GetMessage() {
			return messageText.text;
		}

		public void Init(SnackbarData data) {
			messageText.supportRichText = true;
			// SnackbarManager applies this same unescape and uppercase transform to detect
			// duplicates, so the two must stay in step.
			messageText.text = Regex.Unescape(data.message.ToLower()).ToUpper();
		}

		public void Show() {
			gameObject.CustomActivate(true, null, () => StartCoroutine(HideAfterDelay()));
		}

		IEnumerator HideAfterDelay() {
			yield return new WaitForSeconds(holdDuration);
			gameObject.CustomActivate(false, null, () => {
				// OnHide has to be assigned before the hold ends, because it is invoked here.
				OnHide();
				Destroy(gameObject);
			});
		}

	}
}
