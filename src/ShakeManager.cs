using Syreza;
using Fenlera;
using UnityEngine;

/// <summary>
/// Handles the behaviour for when a user should be interacting with the game by shaking the device.
/// </summary>
public class ShakeManager : MonoBehaviour
{
	[SerializeField]
	private MessageChoiceAlertView shakeAlertViewPrefab;

	/// <summary>
	/// PlayerPrefs keys: the first marks that hints were given, the second ends shake detection for
	/// good.
	/// </summary>
	private static readonly string ShakenForHints = "ShakenForHints";
	private static readonly string StopShaking = "StopShaking";

	private static readonly int HintsGranted = 10;

	private void Start()
	{
		// Polling never starts once the player has been told to stop shaking.
		if (!PlayerPrefs.HasKey(StopShaking))
		{
			ShakeDetector.Instance.StartPollingForShake(OnShake);
		}
	}

	private void OnShake()
	{
		if (!AlertViewManagerNew.Instance.IsShowingAlert && !PlayerPrefs.HasKey(StopShaking))
		{
			var localization = Localization.Instance;
			MessageChoiceAlertData alertData = new MessageChoiceAlertData();
			alertData.titleText = localization.GetUpperCaseString("shake_for_hints_title");
			alertData.confirmButtonText = "OK";

			bool firstDisplay = !PlayerPrefs.HasKey(ShakenForHints);
			if (firstDisplay)
			{
				alertData.bodyText = localization.GetUpperCaseString("you_seem_angry_1");
				Spitfire.WordBrainMethods.GiveHints(HintsGranted, DepositHintsRequest.SHAKE_IN_ANGER);
				PlayerPrefs.SetInt(ShakenForHints, 1);
			}
			else
			{
				// The int overload of Range excludes its max, so messageNumber is 2, 3 or 4.
				int messageNumber = UnityEngine.Random.Range(2, 5);
				alertData.bodyText = localization.GetUpperCaseString("you_seem_angry_" + messageNumber);
				PlayerPrefs.SetInt(StopShaking, 1);
			}

			AlertViewManagerNew.Instance.Show(shakeAlertViewPrefab, alertData);
		}
	}
}
