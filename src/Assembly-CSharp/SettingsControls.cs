/*
 * Toggles the saved gamepad flag between 0 and 1 and swaps a button icon to match.
 */
using UnityEngine;

public class SettingsControls : MonoBehaviour {

	UnityEngine.UI.Image _controlImage;

	// Use this for initialization
	void Start () {
		_controlImage = gameObject.transform.Find ("Image").GetComponent<UnityEngine.UI.Image>();

		updateControlIcon ();
	}

	public void DoToggleControls () {
		// The flag is written as 0 or 1 but read back as a bool. True shows the on-screen icon,
		// and false shows the touch-screen icon.
		if (SaveManager.Instance.GetGamepad()) {
			SaveManager.Instance.SetGamepad (0);
		} else {
			SaveManager.Instance.SetGamepad (1);
		}
		updateControlIcon ();
	}

	void updateControlIcon() {
		if (SaveManager.Instance.GetGamepad ()) {
			_controlImage.sprite = AssetManager.Instance.LoadSprite ("UI/Version6/img_on_screen");
		} else {
			_controlImage.sprite = AssetManager.Instance.LoadSprite ("UI/Version6/img_touch_screen");
		}
	}
}
