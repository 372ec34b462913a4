using Syreza;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controls the button for opening up the Help Center
/// </summary>
[RequireComponent(typeof(Button))]
public class HelpCenterButton : MonoBehaviour
{
	private Button _helpCenterButton;

	[SerializeField, Tooltip("Should we disable the GameObjects in the list below")]
	private bool _disableGameObjects;
	[SerializeField, Tooltip("GameObjects to be disabled when MagCenter is open (they'll be automatically enabled again)")]
	private GameObject[] _gameObjectsToBeDisabled;
	private bool[] _wasActive;

	private void Start()
	{
		// The button always hides itself on start, and the open and close handlers are not
		// connected here.
		this.gameObject.SetActive(false);
	}

	private void OnMagCenterOpen()
	{
		if (!_disableGameObjects)
			return;

		// Remembers each object's own active state so close restores exactly what was visible.
		int count = _gameObjectsToBeDisabled.Length;
		_wasActive = new bool[count];

		for (int i = 0; i < count; i++)
		{
			if (_gameObjectsToBeDisabled[i] != null)
			{
				_wasActive[i] = _gameObjectsToBeDisabled[i].activeSelf;
				_gameObjectsToBeDisabled[i].SetActive(false);
			}
		}
	}

	private void OnMagCenterClose()
	{
		if (!_disableGameObjects)
			return;

		for (int i = 0; i < _gameObjectsToBeDisabled.Length; i++)
		{
			if (_gameObjectsToBeDisabled[i] != null)
			{
				// Close must follow an open; otherwise _wasActive is null, or sized for a
				// shorter array.
				_gameObjectsToBeDisabled[i].SetActive(_wasActive[i]);
			}
		}
	}
}
