/*
 * Queues snackbars so only one shows at a time. Show creates an inactive instance from the prefab
 * for its type and appends it. The first queued one is shown, and when it hides it is removed and
 * the next one starts.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Fenlera;
using UnityEngine;

namespace Syreza {
	public class SnackbarManager : Singleton<SnackbarManager> {

		[SerializeField] GameObject snackbarInfoPrefab;
		[SerializeField] GameObject snackbarInfoGiftPrefab;
		[SerializeField] GameObject snackbarErrorPrefab;
		[SerializeField] Transform snackbarParentTransform;
        
        		Snackbar currentSnackbar;
		readonly List<Snackbar> snackbarQueue = new List<Snackbar>();

		public void Show(SnackbarData data) {
			// A message already queued or on screen is dropped. The comparison uses the same
			// unescape and uppercase transform as Snackbar.Init.
			if (snackbarQueue.Find(x => x.GetMessage() == Regex.Unescape(data.message.ToLower()).ToUpper()) == null) {
			    var snackbar = Create(data);
			    snackbarQueue.Add(snackbar);
			    TryShowNext();
			}
		}

		Snackbar Create(SnackbarData data) {
			GameObject snackbarObject = null;
			switch (data.type) {
			case SnackbarType.Error:
			      snackbarObject = snackbarErrorPrefab.InstantiateUnderWithIdentityTransforms(snackbarParentTransform);
			      break;
			case SnackbarType.Info:
			      snackbarObject = snackbarInfoPrefab.InstantiateUnderWithIdentityTransforms(snackbarParentTransform);
			      break;
			case SnackbarType.Gift:
			      snackbarObject = snackbarInfoGiftPrefab.InstantiateUnderWithIdentityTransforms(snackbarParentTransform);
			      break;
			default:
			      // Unknown types fall back to the info prefab.
			      snackbarObject = snackbarInfoPrefab.InstantiateUnderWithIdentityTransforms(snackbarParentTransform);
			      break;
			}
			// Kept inactive until its turn, so queued snackbars stay hidden.
			snackbarObject.SetActive(false);
			var snackbar = snackbarObject.GetComponent<Snackbar>();
			snackbar.Init(data);
			return snackbar;
		}

		void TryShowNext() {
			if (currentSnackbar == null &&  snackbarQueue.Count > 0) {
			    currentSnackbar = snackbarQueue[0];
			    // The hide event is what advances the queue. Until it fires, currentSnackbar stays
			    // set, so further Show calls only append.
			    currentSnackbar.OnHide += OnSnackbarHidden;
			    currentSnackbar.Show();
			}
		}

		void OnSnackbarHidden() {
			snackbarQueue.Remove(currentSnackbar);
			currentSnackbar = null;
			TryShowNext();
		}
	
	}
}
