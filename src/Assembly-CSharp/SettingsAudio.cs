/*
 * Drives an audio toggle button whose icon tracks the saved audio setting. DoToggleSound flips
 * sound through AudioManager, then redraws the icon from the flag stored in SaveManager.
 */
using UnityEngine;

public class SettingsAudio : MonoBehaviour {

	UnityEngine.UI.Image _audioImage;

	// Use this for initialization
	void Start () {
		_audioImage = gameObject.transform.Find ("Image").GetComponent<UnityEngine.UI.Image>();

		updateAudioIcon ();
	}

	public void DoToggleSound () {
		AudioManager.Instance.ToggleSound();
		updateAudioIcon ();
	}

	void updateAudioIcon() {
		if (SaveManager.Instance.GetAudioOn()) {
			_audioImage.sprite = AssetManager.Instance.LoadSprite ("UI/Version6/img_audio_on");
		} else {
			_audioImage.sprite = AssetManager.Instance.LoadSprite ("UI/Version6/img_audio_off");
		}
	}
}
