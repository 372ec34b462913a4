/*
 * Drives the main menu: it turns off multitouch, answers the view's back press with a quit
 * confirmation, and exposes methods that open the other screens.
 */
using UnityEngine;
using Fenlera;
using Syreza;
using UnityEngine.SceneManagement;

public class MainController : MonoBehaviour {
	ViewController viewController;

	[SerializeField]
	private GameObject CreatePuzzleButton;

	private void Awake() {
		Input.multiTouchEnabled = false;
		viewController = GetComponent<ViewController>();
	}

	void Start () {
		// viewController is fetched in Awake, so it exists by the time this subscription runs.
		viewController.OnBackPressed += OnBackButtonPressed;
	}

	void OnBackButtonPressed() {
		Localization loc = Singleton<Localization>.Instance;
		// Strings come upper-cased; a missing key shows as the key in capitals.
		MessageChoiceAlertData data = new MessageChoiceAlertData {
			OnConfirm = OnQuitConfirmationClick,
			titleText = loc.GetUpperCaseString("quit_title"),
			bodyText = loc.GetUpperCaseString("quit_alert_body"),
			confirmButtonText = loc.GetUpperCaseString("yes_button"),
			cancelButtonText = loc.GetUpperCaseString("no_button"),
		};
		Singleton<AlertViewHelper>.Instance.ShowConfirmation(data);
	}

	void OnQuitConfirmationClick() {
		// Quits only after the player confirms the dialog.
		Application.Quit();
	}

	public void PlayGame() {
		LevelPackDataSource.Open(Singleton<LevelManager>.Instance);
	}

	public void FetchPuzzle() {
		FetchPuzzleController.Open();
	}

	public void CreatePuzzle() {
		CreatePuzzleController.Open();
	}

	public void ShowInstructions() {
		TutorialController.Open();
	}

	public void ShowStore() {
		// One value, the current local time as text, tags both the logged event and the store
		// session so the two can be matched.
		string storeSessionId = System.DateTime.Now.ToString();
		Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiInteraction, "store_main", string.Empty, storeSessionId);
		StoreController.StoreSessionId = storeSessionId;
		StoreController.OpenFrom("store_main");
	}
}
