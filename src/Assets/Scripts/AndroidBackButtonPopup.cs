/*
 * Routes the Escape (Android back) key to whichever popup handler sits on this object. It also
 * publishes the enabled popup through a static Instance, so the scene-level back handler does
 * nothing while the popup is up.
 */
using UnityEngine;

public class AndroidBackButtonPopup : MonoBehaviour {
	private static AndroidBackButtonPopup _instance = null;
	public static AndroidBackButtonPopup Instance {
		get {
			return _instance;
		}
	}
	
	/// <summary>
	/// Frames left before Escape is accepted again; set to 60 after each back action.
	/// </summary>
	private int _skipInput = 0;
	
	// Use this for initialization
	void Start () {
	}
	
	void OnEnable() {
		_instance = this;
	}
	
	void OnDisable() {
		_instance = null;
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape) && _skipInput == 0) {
			doBackAction();
			_skipInput = 60;
		}
		if(_skipInput > 0) { _skipInput--; }
	}
	
	/// <summary>
	/// Only the first handler found in this order is called; with none, the popup is just
	/// deactivated, which also clears Instance through OnDisable.
	/// </summary>
	private void doBackAction() {
		if(gameObject.GetComponent<PopupConfirmHandler>()) {
			gameObject.GetComponent<PopupConfirmHandler>().OnCancel();
		}
		else if(gameObject.GetComponent<PopupShopHandler>()) {
			gameObject.GetComponent<PopupShopHandler>().OnCancel();
		}
		else if(gameObject.GetComponent<PopupContinueHandler>()) {
			gameObject.GetComponent<PopupContinueHandler>().OnCancel();
		}
		else if(gameObject.GetComponent<PopupRateHandler>()) {
			gameObject.GetComponent<PopupRateHandler>().OnLater();
		}
		else if(gameObject.GetComponent<LevelSelectHandler>()) {
			gameObject.GetComponent<LevelSelectHandler>().PopDown();
		}
		else if(gameObject.GetComponent<SkipStageHandler>()) {
			gameObject.GetComponent<SkipStageHandler>().OnCancel();
		}
		else {
			gameObject.SetActive(false);
		}
	}
}
