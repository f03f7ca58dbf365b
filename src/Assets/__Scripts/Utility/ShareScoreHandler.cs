/*
 * Opens the Android share sheet with a fixed plain-text message whenever OnShare is called, by
 * building a send intent through the Java bridge and starting it from the current Unity activity.
 */
using UnityEngine;

public class ShareScoreHandler : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

  public void OnShare() {
    shareAndroid();
  }

	private void shareAndroid() {
		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
		// ACTION_SEND with a text/plain type lets any app that accepts shared text receive the
		// intent.
		intentObject.Call<AndroidJavaObject>("setAction",intentClass.GetStatic<AndroidJavaObject>("ACTION_SEND"));
		intentObject.Call<AndroidJavaObject>("setType","text/plain");
		intentObject.Call<AndroidJavaObject>("putExtra",intentClass.GetStatic<AndroidJavaObject>("EXTRA_SUBJECT"),"Test Sharing Subject");
		intentObject.Call<AndroidJavaObject>("putExtra",intentClass.GetStatic<AndroidJavaObject>("EXTRA_TITLE"),"Text Sharing Title");
		intentObject.Call<AndroidJavaObject>("putExtra",intentClass.GetStatic<AndroidJavaObject>("EXTRA_TEXT"),"Download the game on the Play Store!\nhttp://play.google.com/store/apps/details?id=com.vallalor.agentaliens");
		
		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		// The Java-side Activity is read from UnityPlayer's static currentActivity field, since
		// startActivity must be called on an Activity.
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
		currentActivity.Call("startActivity",intentObject);
		
	}
	

	private void shareIOS () {
	}
}
