/*
 * Offers a continue that costs either a rewarded video or 100 coins. Awake finds the panel and
 * coin label and hooks the BuyCoins button to the main camera's UISceneHandler. Start opens the
 * popup, and Update rewrites the coin label every frame. A successful video or payment shrinks the
 * panel and runs the confirm callback, while cancelling runs the cancel callback; both paths
 * destroy the popup. In web demo mode it cancels at once without showing.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupContinueHandler : MonoBehaviour {

	void Awake()
	{
		_image = gameObject.transform.Find("Image").gameObject;
		_coins = _image.transform.parent.Find("UICoins").Find("Coins").gameObject;
		// The coin label is filled in Awake so it has a value before Start and the first Update.
		updateCoins();

		_confirmCallback = null;
		_cancelCallback = null;

		_image.transform.parent.Find("UICoins").Find("BuyCoins").gameObject.GetComponent<Button>().onClick.AddListener(Camera.main.GetComponent<UISceneHandler>().BuyCoins);
	}

	// Use this for initialization
	void Start () {
		OpenPopup();
	}
	
	// Update is called once per frame
	void Update () {
		updateCoins();
	}

	void updateCoins()
	{
		// "D6" pads with zeros, so 42 coins shows as 000042.
		_coins.GetComponent<Text>().text = SaveManager.Instance.GetCoins().ToString("D6");
	}

	public void OpenPopup()
	{
		// This runs from Start, after any SetCallBacks made right after instantiation, so the
		// cancel callback is already set and fires here.
		if (SaveManager.WebDemoMode) {
			if (_cancelCallback != null) {
				_cancelCallback();
			}
			Destroy(gameObject);
			return;
		}

		checkVideoAvailable();

		updateCoins();

		GOMacros.SetScale(_image, 0f, 0f, 0f);
		LeanTween.scale(_image, new Vector3(1f, 1f, 1f), 0.15f);
	}

	public void ClosePopup()
	{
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

	void checkVideoAvailable()
	{
		// When no video is ready, the Ads button is greyed and disabled in its Button and
		// GenericButton components, and the missed ad is logged.
		if (!base.gameObject.GetComponent<AppAds>().IsVideoReady()) {
			_image.transform.Find("Ads").gameObject.GetComponent<Button>().interactable = false;
			_image.transform.Find("Ads").gameObject.GetComponent<Button>().enabled = false;
			_image.transform.Find("Ads").gameObject.GetComponent<GenericButton>().enabled = false;
			_image.transform.Find("Ads").gameObject.GetComponent<Image>().color = Color.gray;

			AnalyticsManager.Instance.LogFailedAds(AnalyticsManager.CatContinues, "Unity");
		}
	}

	public void OnWatch()
	{
		// The result arrives later through adWatchSuccess, which gets a success flag.
		base.gameObject.GetComponent<AppAds>().ShowVideoAd(adWatchSuccess, 1);
	}

	void adWatchSuccess(bool didSucceed)
	{
		if (didSucceed) {
			LeanTween.scale(_image, new Vector3(0f, 0f, 0f), 0.15f).setOnComplete(()=>
			{
				if (_confirmCallback != null) {
					_confirmCallback();
				}
				Destroy(gameObject);
			});
		}
		else {
			// A failed video disables the Ads button the same way, which leaves paying or
			// cancelling.
			_image.transform.Find("Ads").gameObject.GetComponent<Button>().interactable = false;
			_image.transform.Find("Ads").gameObject.GetComponent<Button>().enabled = false;
			_image.transform.Find("Ads").gameObject.GetComponent<GenericButton>().enabled = false;
			_image.transform.Find("Ads").gameObject.GetComponent<Image>().color = Color.gray;
		}
	}

	public void OnPay()
	{
		// Below 100 coins, the coin shop opens and the popup stays open. With 250 coins, paying
		// leaves 150.
		if (SaveManager.Instance.GetCoins() < 100) {
			GameObject.Find("Main Camera").GetComponent<UISceneHandler>().BuyCoins();
			return;
		}

		SaveManager.Instance.AddCoins(-100);
		AnalyticsManager.Instance.LogContinue(100, (int)GameManager.Instance.Mode, GameManager.Instance.GetGameModeLevel());
		AnalyticsManager.Instance.LogShopBuy(AnalyticsManager.ShopContinueCoins, 
		                                     AnalyticsManager.Instance.LevelsLabel(GameManager.Instance.GetGameModeLevel(), (int)GameManager.Instance.Mode),
		                                     100);
		updateCoins();

		// Coins are taken and logged before the shrink starts, so the label already shows the new
		// total during the animation.
		LeanTween.scale(_image, new Vector3(0f, 0f, 0f), 0.15f).setOnComplete(()=>
		                                                  {
			if (_confirmCallback != null) {
				_confirmCallback();
			}
			Destroy(gameObject);
		});
	}

	public void SetCallBacks (System.Action actionConfirm, System.Action actionCancel)
	{
		_confirmCallback = actionConfirm;
		_cancelCallback = actionCancel;
	}


	GameObject _image;
	GameObject _coins;

	System.Action _confirmCallback;
	System.Action _cancelCallback;
}
