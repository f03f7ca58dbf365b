/*
 * Runs the shop popup: it shows the coin balance, fills six product slots from the purchase
 * service, and handles buying coin packs and bundles. Each OnBuy method shows a spinner and passes
 * a product id, plus success and failure callbacks, to IAPManager. On success, the goods are
 * granted through IAPActions, analytics are logged, the coin labels are refreshed and the spinner
 * is hidden. Hiding the spinner also schedules checkIAPAvailable, so prices and purchased states
 * are redrawn after every purchase attempt.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupShopHandler : MonoBehaviour
{
	private GameObject _image = null;
	private GameObject _coins = null;

	private GameObject _spinner = null;

	private GameObject _content = null;

	// Use this for initialization
	void Awake ()
	{
		_image 		= gameObject.transform.Find("Image").gameObject;
		_coins 		= _image.transform.Find("Coins").gameObject;

		_spinner	= gameObject.transform.Find("Spinner").gameObject;

		// The scroll list's content object is used both for the slot lookups and for scrolling.
		_content	= gameObject.transform.Find("Image").Find("Scroll View").Find("Viewport").Find("Content").gameObject;

		updateCoins ();
	}

	// Use this for initialization
	void Start ()
	{
		OpenPopup ();

		// After 0.16 seconds, the list content is moved through ListPositionCtrl.moveContentBy(4).
		LeanTween.delayedCall( base.gameObject, 0.16f, () => {
			_content.GetComponent<ListPositionCtrl>().moveContentBy( 4 );
		} );
	}

	private void updateCoins()
	{
		if (_coins != null) {
			// D6 pads the balance to six digits, so 1234 coins shows as 001234.
			_coins.GetComponent<UnityEngine.UI.Text> ().text = SaveManager.Instance.GetCoins().ToString ("D6");
		}

		// When a Canvas object exists, the scene's coin label under UICoins is updated as well,
		// keeping both displays in step.
		if (GameObject.Find ("Canvas") != null && GameObject.Find ("Canvas").transform.Find ("UICoins").Find ("Coins") != null) {
			GameObject.Find ("Canvas").transform.Find ("UICoins").Find ("Coins").gameObject.GetComponent<UnityEngine.UI.Text> ().text = SaveManager.Instance.GetCoins().ToString ("D6");
		}
	}

	// Update is called once per frame
	void Update ()
	{}

	public void OpenPopup()
	{
		_coins = _image.transform.Find("Coins").gameObject;
		_spinner = gameObject.transform.Find("Spinner").gameObject;

		checkIAPAvailable ();

		GOMacros.SetScale (_image, 0, 0, 0);
		LeanTween.scale (_image, new Vector3 (1, 1, 1), 0.15f);

		AnalyticsManager.Instance.LogShopUp ();
	}

	public void ClosePopup()
	{
		LeanTween.scale (_image, new Vector3 (0, 0, 0), 0.15f).setOnComplete (() => {
			GameObject.Destroy (gameObject);
		});

		AnalyticsManager.Instance.LogShopDown ();
	}

	public void OnCancel()
	{
		ClosePopup ();
	}


	private void checkIAPAvailable()
	{
		// The list order must match the slot order: ShopSlot1 to ShopSlot6 read entries 0 to 5
		// through idList[i - 1].
		List<string> idList = new List<string> ();
		idList.Add ("package_3000_coins");
		idList.Add ("package_12000_coins");
		idList.Add ("package_50000_coins");
		idList.Add ("package_story_full_plus_50000_coins");
		idList.Add ("package_unlock_story_plus_base_aliens_plus_50000_coins");
		idList.Add ("package_story_full_plus_upgraded_base_aliens_plus_50000_coins");
		idList.Add ("package_story_full_plus_upgraded_base_aliens_season_pass_plus_50000_coins");

		for (int i = 1; i <= 6; i++) {
			Transform slot = _content.transform.Find ("ShopSlot" + i);
			GameObject descBoard = slot.Find ("Text").gameObject;
			GameObject buyButton = slot.Find ("Button").gameObject;
			GameObject buyText = slot.Find ("Button").Find ("Text").gameObject;


			// Until the purchase service has initialized, every slot's button is greyed and
			// disabled. Once it is ready, each slot shows the product's localized description and
			// price.
			if (IAPManager.Instance.HasInitialized ()) {
				descBoard.GetComponent<UnityEngine.UI.Text> ().text = IAPManager.Instance.GetProductMetaData (idList [i - 1]).localizedDescription;
				buyText.GetComponent<UnityEngine.UI.Text> ().text = IAPManager.Instance.GetProductMetaData (idList [i - 1]).localizedPriceString;

				// An owned product loses its click handlers and its price label is replaced, so it
				// cannot be bought again from this view.
				if (IAPManager.Instance.GetProductRestored (idList [i - 1])) {
					buyButton.GetComponent<UnityEngine.UI.Button> ().interactable = false;
					buyButton.GetComponent<UnityEngine.UI.Button> ().enabled = false;

					GameObject.Destroy (buyButton.GetComponent<GenericButton> ());
					GameObject.Destroy (buyButton.GetComponent<UnityEngine.EventSystems.EventTrigger> ());

					buyText.GetComponent<UnityEngine.UI.Text> ().text = "Already\nPurchased";
				}
			} else {
				buyButton.GetComponent<UnityEngine.UI.Button> ().interactable = false;
				buyButton.GetComponent<UnityEngine.UI.Button> ().enabled = false;
				buyButton.GetComponent<GenericButton> ().enabled = false;
				buyButton.GetComponent<UnityEngine.UI.Image> ().color = Color.gray;
			}
		}
	}

	/// <summary>
	/// A failed purchase grants nothing. It only hides the spinner and, through endSpinner,
	/// refreshes the slots.
	/// </summary>
	private void purchaseFailed()
	{
		endSpinner ();
		Trace.Log ("Purchase Fail");
	}

	private void startSpinner()
	{
		if (_spinner != null) {
			_spinner.SetActive (true);
		}
	}

	private void endSpinner()
	{
		if (_spinner != null) {
			_spinner.SetActive (false);
		}

		// Because of the 0.16-second delay, the refresh runs after any code that follows
		// endSpinner in the same callback, such as the SetProductRestored calls in the bundle
		// handlers.
		LeanTween.delayedCall( base.gameObject, 0.16f, () => {
			checkIAPAvailable();
		} );
	}

	public void OnBuyCoinPack1()
	{
		startSpinner ();
		// Success calls purchasedCoinPack1 and failure calls purchaseFailed; the spinner stays up
		// until one of them runs.
		IAPManager.Instance.OnPurchaseClicked("package_3000_coins", purchasedCoinPack1, purchaseFailed);
	}
	private void purchasedCoinPack1()
	{
		// Coins are granted before updateCoins, so the labels show the new balance.
		IAPActions.BuyCoins (3000);
		AnalyticsManager.Instance.LogIAPBuy (AnalyticsManager.IAPCoinPack1, UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name, 3000);

		Trace.Log ("3000");
		
		updateCoins ();
		endSpinner ();
	}

	public void OnBuyCoinPack2()
	{
		startSpinner ();
		IAPManager.Instance.OnPurchaseClicked("package_12000_coins", purchasedCoinPack2, purchaseFailed);
	}
	private void purchasedCoinPack2()
	{
		IAPActions.BuyCoins (12000);

		AnalyticsManager.Instance.LogIAPBuy (AnalyticsManager.IAPCoinPack2, UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name, 12000);

		Trace.Log ("12000");

		updateCoins ();
		endSpinner ();
	}

	public void OnBuyCoinPack3()
	{
		startSpinner ();
		IAPManager.Instance.OnPurchaseClicked("package_50000_coins", purchasedCoinPack3, purchaseFailed);
	}
	private void purchasedCoinPack3()
	{
		IAPActions.BuyCoins (50000);

		AnalyticsManager.Instance.LogIAPBuy (AnalyticsManager.IAPCoinPack3, UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name, 50000);

		Trace.Log ("50000");

		updateCoins ();
		endSpinner ();
	}

	public void OnBuyStory()
	{
	}
	private void purchasedStory()
	{
	}

	public void OnBuyBundle1()
	{
		startSpinner ();
		IAPManager.Instance.OnPurchaseClicked ("package_story_full_plus_50000_coins", purchasedBundle1, purchaseFailed);
	}
	private void purchasedBundle1()
	{
		// This bundle grants the story and its coins with two separate calls, while the other
		// bundles use one IAPActions call each.
		IAPActions.BuyStory ();
		IAPActions.BuyCoins (50000);

		AnalyticsManager.Instance.LogIAPBuy (AnalyticsManager.IAPStoryBundle1, UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name, 50000);

		updateCoins ();
		endSpinner ();

		popupStoryPrompt ();

		// Marking the product as restored makes the pending slot refresh show it as already
		// purchased.
		IAPManager.Instance.SetProductRestored ("package_story_full_plus_50000_coins", true);
	}

	public void OnBuyBundle2()
	{
		startSpinner ();
		IAPManager.Instance.OnPurchaseClicked ("package_unlock_story_plus_base_aliens_plus_50000_coins", purchasedBundle2, purchaseFailed);
	}
	private void purchasedBundle2()
	{
		IAPActions.BuyBundle2 ();

		AnalyticsManager.Instance.LogIAPBuy (AnalyticsManager.IAPStoryBundle2, UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name, 50000);

		updateCoins ();
		endSpinner ();

		popupStoryPrompt ();

		IAPManager.Instance.SetProductRestored ("package_unlock_story_plus_base_aliens_plus_50000_coins", true);
	}

	public void OnBuyBundle3()
	{
		startSpinner ();
		IAPManager.Instance.OnPurchaseClicked ("package_story_full_plus_upgraded_base_aliens_plus_50000_coins", purchasedBundle3, purchaseFailed);
	}
	private void purchasedBundle3()
	{
		IAPActions.BuyBundle3 ();

		AnalyticsManager.Instance.LogIAPBuy (AnalyticsManager.IAPStoryBundle3, UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name, 50000);

		updateCoins ();
		endSpinner ();

		popupStoryPrompt ();

		IAPManager.Instance.SetProductRestored ("package_story_full_plus_upgraded_base_aliens_plus_50000_coins", true);
	}

	public void OnBuyBundle4()
	{
		startSpinner ();
		IAPManager.Instance.OnPurchaseClicked ("package_story_full_plus_upgraded_base_aliens_season_pass_plus_50000_coins", purchasedBundle4, purchaseFailed);
	}
	private void purchasedBundle4()
	{
		IAPActions.BuyBundle4 ();

		AnalyticsManager.Instance.LogIAPBuy (AnalyticsManager.IAPStoryBundle4, UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name, 50000);

		updateCoins ();
		endSpinner ();

		popupStoryPrompt ();

		IAPManager.Instance.SetProductRestored ("package_story_full_plus_upgraded_base_aliens_season_pass_plus_50000_coins", true);
	}

	private void popupStoryPrompt()
	{
		LeanTween.delayedCall( base.gameObject, 0.32f, () => {
			// Appears 0.32 seconds later, parented to CanvasTransition with its local placement
			// kept.
			GameObject popup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, new Quaternion ());
			popup.transform.SetParent (GameObject.Find ("CanvasTransition").transform, false);
			popup.GetComponent<PopupConfirmHandler>().SetText ("Story Fully Unlocked!", "Complete Sector 1 to access the succeeding Sectors.");
		} );
	}
}
