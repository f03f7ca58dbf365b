/*
 * Drives the daily coin-boost button. It polls for a ready rewarded video, shows a notification
 * icon when one is ready, and plays the ad on press. When the reward succeeds, it resets the boost
 * through DailyManager and switches the button to a disabled state that shows the remaining games.
 * Update, DoActivateBoost and adWatchSuccess share _hasNotif and _counter, which gate and space
 * out the video checks. Game time paused for the ad is resumed through the success popup's unpause
 * callbacks.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DailyBoostHandler : MonoBehaviour
{
	bool _inMainMenu;
	
	// Use this for initialization
	void Start ()
	{
		// Outside MainMenu the button either animates in or hides; in MainMenu it stays visible in
		// both cases.
		_inMainMenu = SceneManager.GetActiveScene().name == "MainMenu";
		_hasNotif = false;
		// True means no boost is running, so the button stays pressable. Otherwise the button goes
		// straight to the active state.
		if (DailyManager.Instance.GetGameBoostWillReset())
		{
			Debug.Log("BOOST INACTIVE " + DailyManager.Instance.GetRemainingGameBoosts());
			if (!_inMainMenu)
			{
				// Scales the button from zero to full size over one second.
				GOMacros.SetScale(gameObject, 0f, 0f, 0f);
				LeanTween.scale(gameObject.transform.GetComponent<RectTransform>(), new Vector3(1f,1f,1f), 1f);
			}
		} else
		{
			setActiveState();
			Debug.Log("BOOST ACTIVE " + DailyManager.Instance.GetRemainingGameBoosts());
		}
	}

	void setActiveState()
	{
		if (!_inMainMenu)
		{
			gameObject.SetActive(false);
		}
		// Disabling the Button and destroying GenericButton and EventTrigger stop further presses.
		// The text uses the singular Game when exactly one boosted game is left.
		LeanTween.delayedCall(gameObject, 0.032f, () => {
			string games = " Games";
			if (DailyManager.Instance.GetRemainingGameBoosts() == 1)
				games = " Game";
			gameObject.GetComponentInChildren<UnityEngine.UI.Text>().text = LocalizableText.getLocalTextAt("button_coinboost") + "\nFor the next " + DailyManager.Instance.GetRemainingGameBoosts() + games;
			
			gameObject.GetComponent<UnityEngine.UI.Button>().interactable = false;
			Destroy(gameObject.GetComponent<GenericButton>());
			Destroy(gameObject.GetComponent<UnityEngine.EventSystems.EventTrigger>());
			gameObject.GetComponent<NotifIconHandler>().RemoveIcon();
		});
	}
	
	bool _hasNotif = false;
	/// <summary>
	/// Frames until the next video check: the first after 150, later ones every 180, and 300 after
	/// an ad attempt.
	/// </summary>
	int _counter = 150;
	
	void Update ()
	{
		_counter--;
		// Polling pauses while the icon is shown or a boost is running.
		if (_counter <= 0 && !_hasNotif && DailyManager.Instance.GetGameBoostWillReset())
		{
			_counter = 180;
			checkVideoAvailable();
		}
	}
	void checkVideoAvailable()
	{
		if (gameObject.GetComponent<AppAds>().IsVideoReady() && !_hasNotif)
		{
			_hasNotif = true;
			gameObject.GetComponent<NotifIconHandler>().AddIcon();
		}
	}
	
	public void DoActivateBoost()
	{
		if (_hasNotif)
		{
			// The icon and flag are cleared before the result arrives. A second press goes to the
			// no-ads branch until a later poll finds a video.
			gameObject.GetComponent<AppAds>().ShowVideoAd(adWatchSuccess, 2);
			gameObject.GetComponent<NotifIconHandler>().RemoveIcon();
			_hasNotif = false;
			_counter = 300;
			if (gameObject.GetComponent<PopupConfirmHandler>())
			{
				gameObject.GetComponent<PopupConfirmHandler>().ClosePopup();
			}
			if (GamePauseHandler.Instance != null)
			{
				// Pauses game time for the ad; unpause resumes it when the success popup is
				// closed.
				GamePauseHandler.Instance.PauseGameTime(true);
				GamePauseHandler.Instance.WillWatchAd(true);
			}
		}
		else
		{
			GameObject noAdsPop = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, new Quaternion());
			noAdsPop.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
			noAdsPop.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("popup_noads_title"), LocalizableText.getLocalTextAt("popup_noads_mes"));
			noAdsPop.GetComponent<PopupConfirmHandler>().SetCallBacks(null,null);
			// The failure is logged under the boost-ads category with Unity as provider.
			AnalyticsManager.Instance.LogFailedAds(AnalyticsManager.CatBoostAds, "Unity");
		}
	}
	
	void adWatchSuccess(bool didSucceed)
	{
		if (didSucceed)
		{
			Trace.Log("[AdHandler] REWARD SUCCESS");
			GameObject boostPop = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, new Quaternion());
			boostPop.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
			boostPop.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("popup_boost_title"), LocalizableText.getLocalTextAt("popup_boost_mes"));
			boostPop.GetComponent<PopupConfirmHandler>().SetCallBacks(unpause,unpause);
			// The reset and logging happen before setActiveState, so its delayed text reads the
			// new remaining-games count.
			DailyManager.Instance.ResetGameBoost();
			AnalyticsManager.Instance.LogBoostTime(DailyManager.Instance.GetGameBoostHour());
			setActiveState();
		}
		else
		{
			Trace.Log("[AdHandler] REWARD FAILED");
		}
		// Both outcomes clear the icon and restart the 300-frame wait.
		gameObject.GetComponent<NotifIconHandler>().RemoveIcon();
		_hasNotif = false;
		_counter = 300;
	}
	
	void unpause()
	{
		if (GamePauseHandler.Instance != null)
		{
			GamePauseHandler.Instance.PauseGameTime(false);
		}
	}
}
