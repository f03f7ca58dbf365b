using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

// On the "Main Camera" of every scene: scene changes, the coin shop and the start of the runs
public class UISceneHandler : MonoBehaviour
{
	private const float TRANSITION_TIME = 0.5f;
	private const string SHOP_POPUP = "UI/Popup/PopupShop";

	void Start()
	{
		AnalyticsManager.Instance.LogScreenEnter(SceneManager.GetActiveScene().name);
	}

	// Closes the loading doors, then loads the scene
	public void LoadNewSceneWithTransition(string scene)
	{
		GameObject canvas = GameObject.Find("CanvasTransition");
		LoadingTransition transition = canvas != null ? canvas.GetComponent<LoadingTransition>() : null;
		if (transition != null)
		{
			transition.StartTransition(false);
		}

		StartCoroutine(loadScene(scene));
	}

	IEnumerator loadScene(string scene)
	{
		// Waits as long as the doors take to close. The scene loads even when no transition canvas
		// was found.
		yield return new WaitForSeconds(TRANSITION_TIME);
		SceneManager.LoadScene(scene);
	}

	public void BuyCoins()
	{
		GameObject shop = (GameObject)Instantiate(AssetManager.Instance.Load(SHOP_POPUP), Vector3.zero, new Quaternion());
		// With worldPositionStays false, the popup takes its layout from the canvas.
		shop.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
	}

	public void StartBossCharSelect()
	{
		// The mode is set before the scene change so CharacterSelect starts in boss rush.
		GameManager.Instance.Mode = GameMode.BOSSRUSH;
		LoadNewSceneWithTransition("CharacterSelect");
	}

	public void StartEndlessGameManager()
	{
		GameManager.Instance.StartNewEndlessGame();
	}

	public void StartBossGameManager()
	{
		GameManager.Instance.StartNewBossGame();
	}

	// The billing and games services start with their first use
	public void InitializeServices()
	{
		Trace.Log("SERVICES IAP " + IAPManager.Instance.HasInitialized() + ", GAMES " + (GamesServicesManager.Instance != null));
	}
}
