/*
 * A confirm-or-cancel popup. Awake finds the child parts and clears both callbacks, and Start
 * scales the "Image" panel up from zero. OnConfirm or OnCancel shrinks the panel over 0.15 s, then
 * runs the matching callback and destroys the popup. SetText and SetCallBacks are meant to be
 * called after instantiation, and null callbacks are skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupConfirmHandler : MonoBehaviour {

	void Awake()
	{
		_image = gameObject.transform.Find("Image").gameObject;
		_dim = gameObject.transform.Find("Dim").gameObject;
		_title = _image.transform.Find("Title").gameObject;
		_message = _image.transform.Find("Text").gameObject;

		_confirmCallback = null;
		_cancelCallback = null;
	}

	// Use this for initialization
	void Start () {
		OpenPopup();
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void OpenPopup()
	{
		GOMacros.SetScale(_image, 0f, 0f, 0f);
		LeanTween.scale(_image, new Vector3(1f, 1f, 1f), 0.15f);
	}

	public void ClosePopup()
	{
		// The callback runs only once the shrink finishes, and the popup is destroyed right after
		// it.
		LeanTween.scale(_image, new Vector3(0f, 0f, 0f), 0.15f).setOnComplete(()=>
		                                                              {
			if (_cancelCallback != null) {
				_cancelCallback();
			}
			Destroy(gameObject);
		});
	}

	public void OnCancel()
	{
		ClosePopup();
	}

	public void OnConfirm()
	{
		LeanTween.scale(_image, new Vector3(0f, 0f, 0f), 0.15f).setOnComplete(()=>
		                                                              {
			if (_confirmCallback != null) {
				_confirmCallback();
			}
			Destroy(gameObject);
		});
	}

	public void SetText(string title, string message)
	{
		_title.GetComponent<Text>().text = title;
		_message.GetComponent<Text>().text = message;
	}

	public void SetCallBacks (System.Action actionConfirm, System.Action actionCancel)
	{
		_confirmCallback = actionConfirm;
		_cancelCallback = actionCancel;
	}

	public void SetCancelOut(bool enabled)
	{
		// Switches the dim background's Button on or off, which decides whether that button reacts
		// to clicks.
		_dim.GetComponent<Button>().enabled = enabled;
	}

	GameObject _image;
	GameObject _title;
	GameObject _message;
	GameObject _dim;

	System.Action _confirmCallback;
	System.Action _cancelCallback;
}
