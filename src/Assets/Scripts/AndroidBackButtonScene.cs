/*
 * Handles Escape at scene level when no AndroidBackButtonPopup is enabled. In the MainMenu scene
 * it opens a localized quit confirmation whose confirm callback quits the app; elsewhere it clicks
 * the Button on this object. A 60-frame cooldown stops repeated back actions.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class AndroidBackButtonScene : MonoBehaviour {
	private int _skipInput = 0;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape) && _skipInput == 0) {
			// Yields to an open popup, which handles Escape itself; the cooldown is then not
			// started.
			if(AndroidBackButtonPopup.Instance == null) {
				doBackAction();
				_skipInput = 60;
			}
		}
		if(_skipInput > 0) { _skipInput--; }
	}
	
	private void doBackAction() {
		if(SceneManager.GetActiveScene().name == "MainMenu") {
			quitConfirm();
		}
		else {
			// Needs a Button on this GameObject; its onClick listeners act as the back action.
			gameObject.GetComponent<Button>().onClick.Invoke();
		}
	}
	
	private void quitConfirm() {
		GameObject temp = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupConfirm"), Vector3.zero, new Quaternion());
		temp.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
		List<string> textPool = new List<string>();
		textPool.Add(LocalizableText.getLocalTextAt("pause_quit_mes1"));
		textPool.Add(LocalizableText.getLocalTextAt("pause_quit_mes2"));
		textPool.Add(LocalizableText.getLocalTextAt("pause_quit_mes3"));
		textPool.Add(LocalizableText.getLocalTextAt("pause_quit_mes4"));
		// Range with int arguments excludes the upper bound, so one of the four messages is picked
		// at random.
		temp.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("pause_quit"), textPool[UnityEngine.Random.Range(0, textPool.Count)]);
		temp.GetComponent<PopupConfirmHandler>().SetCallBacks(quitGame, null); 
	}
	
	private void quitGame() {
		// On Android, JNI calls send the current activity to the back and then finishAffinity on
		// it; other platforms use Application.Quit.
		if(Application.platform == RuntimePlatform.Android) {
			AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
			unityActivity.Call<bool>("moveTaskToBack",true);
			unityActivity.Call("finishAffinity"); 
		}
		else {
			Application.Quit();
		}
	}
}
