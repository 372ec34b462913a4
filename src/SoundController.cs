/*
 * Binds a Toggle to the saved sound setting. On enable, it copies the setting into both the toggle
 * and the audio volume. SetSoundToggle writes a new choice through IsSoundOn, which mutes or
 * unmutes all audio and saves the user properties.
 */
using UnityEngine;
using UnityEngine.UI;
using Fenlera;
using Syreza;

/// <summary> Supplemental to SettingsController Class. </summary>
[RequireComponent (typeof( Toggle ) ) ]
public class SoundController : MonoBehaviour {
	private Toggle soundToggle;

	// Use this for initialization
	void Awake () {
		soundToggle = GetComponent<Toggle>();
	}

	void OnEnable(){
		soundToggle.isOn = IsSoundOn;
		// Volume is all or nothing: 1 when sound is on, 0 when it is off.
		AudioListener.volume = IsSoundOn ? 1 : 0;
	}

	public bool IsSoundOn 
	{
		get { return Singleton<UserProperties>.Instance.settings.IsSoundOn(); }
		set
		{
			AudioListener.volume = value ? 1 : 0;
			Singleton<UserProperties>.Instance.settings.SetSoundOn(value);
            Singleton<UserProperties>.Instance.Save();
		}
	}

	public void SetSoundToggle(bool soundOn)
	{
		IsSoundOn = soundOn;
	}
}
