/*
 * Captures the screen as a PNG in the persistent data path and shares it through an Android
 * chooser. OnShare starts a coroutine, guarded by _isProcessing so repeated taps don't start a
 * second capture. The coroutine waits for end of frame, reads the pixels, writes the file, then
 * checks the external storage permission before building the intent. On denial, a popup explains
 * why nothing was shared.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class ShareScreenHandler : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		_isProcessing = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Set before the coroutine starts and cleared right after shareAndroid returns, not when the
	/// share activity closes.
	/// </summary>
	private bool _isProcessing;
  public void OnShare() {
		if(_isProcessing) {return;}
		_isProcessing = true;
		StartCoroutine(createImage());
	}

	/// <summary>
	/// Written by createImage and read by doAndroidShare, so a share must follow a capture.
	/// </summary>
	private string _filePath;
	
	private IEnumerator createImage () {
		// ReadPixels needs the finished frame, so the capture waits for end of frame.
		yield return new WaitForEndOfFrame();
		
		// For example, a 1080x1920 screen gives about 6.2 MB of RGB data before PNG encoding.
		Texture2D screenTexture = new Texture2D(Screen.width,Screen.height,TextureFormat.RGB24,true);
		screenTexture.ReadPixels(new Rect(0,0,Screen.width,Screen.height),0,0);
		screenTexture.Apply();

        byte[] dataToSave = screenTexture.EncodeToPNG();
		// Only the encoded bytes are needed after this, so the texture is freed at once.
		Destroy(screenTexture);

		// Saves in the persistent data path
		_filePath = Path.Combine(Application.persistentDataPath,"lastScreenshot.png");
		// Every capture overwrites the same file name, so only the newest one is kept.
		File.WriteAllBytes(_filePath,dataToSave);


		yield return new WaitForEndOfFrame();
		yield return null;

		Debug.Log(_filePath);
		shareAndroid();
		_isProcessing = false;
	}

	private void shareAndroid() {
		// If the permission is already held, the share runs at once. Otherwise the request gets
		// one action for a grant and one for a denial.
		if(UniAndroidPermission.IsPermitted (AndroidPermission.WRITE_EXTERNAL_STORAGE)) {
			doAndroidShare();
			Debug.Log("PERMISSION SUCCESS ALWAYS");
		} else {
            UniAndroidPermission.RequestPremission (AndroidPermission.WRITE_EXTERNAL_STORAGE,new System.Action(()=>{
				doAndroidShare();
				Debug.Log("PERMISSION SUCCESS");
            }),new System.Action(()=>{
				// The denial popup is parented under the CanvasTransition object and has no
				// callbacks.
				GameObject e = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"),Vector3.zero,new Quaternion());
				e.transform.SetParent(GameObject.Find("CanvasTransition").transform,false);
				e.GetComponent<PopupConfirmHandler>().SetText("Permission Denied","The game needs access to external storage to create a screenshot.");
				e.GetComponent<PopupConfirmHandler>().SetCallBacks(null,null);
				Debug.Log("PERMISSION DENIED");
            }));
		}
	} 

	private void doAndroidShare() {
		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
		intentObject.Call<AndroidJavaObject>("setAction",intentClass.GetStatic<string>("ACTION_SEND"));
		intentObject.Call<AndroidJavaObject>("putExtra",intentClass.GetStatic<string>("EXTRA_TEXT"),"Help me rescue more Aliens! Download the game now at https://play.google.com/store/apps/details?id=com.vallalor.agentaliens");
		intentObject.Call<AndroidJavaObject>("setType","text/plain");
		
		AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
		AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse" , "file://"+_filePath);

		//android.intent.extra.STREAM
		intentObject.Call<AndroidJavaObject>("putExtra",intentClass.GetStatic<string>("EXTRA_STREAM"),uriObject);
		// setType is called a second time, after the text extra, so the type that stays on the
		// intent is image/png.
		intentObject.Call<AndroidJavaObject>("setType","image/png");
		
		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
		// createChooser makes the system show an app picker instead of using a default app.
		AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser",intentObject,"Agent Aliens");
		currentActivity.Call("startActivity",chooser);
	} 

	private void shareIOS () {
	}
}
