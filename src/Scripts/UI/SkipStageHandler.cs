using UnityEngine;
using UnityEngine.UI;

public class SkipStageHandler : MonoBehaviour
{
	private int _skipped = 0;
	private Text _levelText, _cost;

	private void Start()
	{
		_levelText = gameObject.transform.Find("Image").Find("Level").gameObject.GetComponent<Text>();
		_cost = gameObject.transform.Find("Image").Find("Coins").gameObject.GetComponent<Text>();
	}

	private void Update()
	{
	}

	public void OnSkip(int i)
	{
		// i is the step. The label never shows below 01, and _skipped is clamped to 0 after it.
		_skipped += i;
		_levelText.text = Mathf.Max(1, _skipped).ToString("D2");
		_skipped = Mathf.Max(0, _skipped);

		GameManager.Instance.SkippedLevels = Mathf.Max(0, _skipped);
		// Costs 50 coins per 4 skipped levels, so 6 skipped shows "75".
		_cost.text = "" + (((float)_skipped/(float)4)*50f);
	}

	public void OnStartGame()
	{
		// The cast truncates, so 1 skipped level costs 12 coins.
		int reqCoin = (int)(((float)_skipped/(float)4)*50);
		// With too few coins the coin purchase opens instead of the game.
		if (SaveManager.Instance.GetCoins() < reqCoin)
		{
			GameObject.Find("Main Camera").GetComponent<UISceneHandler>().BuyCoins();
		}
		else
		{
			SaveManager.Instance.AddCoins(-reqCoin);
			// Free starts are not logged as purchases.
			if (reqCoin != 0)
			{
				AnalyticsManager.Instance.LogShopBuy(AnalyticsManager.ShopSkipLevels, AnalyticsManager.Instance.LevelsLabel(_skipped, 0), reqCoin);
			}
			GameObject.Find("Main Camera").GetComponent<UISceneHandler>().StartEndlessGameManager();
		}
	}

	public void OnCancel()
	{
		LeanTween.color(gameObject.transform.Find("Blur").gameObject.GetComponent<RectTransform>(), Color.clear, .2f);
		LeanTween.color(gameObject.transform.Find("Dim").gameObject.GetComponent<RectTransform>(), Color.clear, .2f);
		// The popup deactivates only after its scale-out finishes.
		LeanTween.scale(gameObject.transform.Find("Image").gameObject, Vector3.zero, .2f).setOnComplete(
		delegate()
		{
			gameObject.SetActive(false);
		});
	}

	public void OnPopUp()
	{
		// Only endless mode outside the web demo shows the popup. Every other path starts straight
		// away.
		if (GameManager.Instance.Mode == GameMode.CAMPAIGN)
		{
			GameObject.Find("Main Camera").GetComponent<UISceneHandler>().LoadNewSceneWithTransition("MapScreen");
		}
		else if (GameManager.Instance.Mode == GameMode.BOSSRUSH)
		{
			GameObject.Find("Main Camera").GetComponent<UISceneHandler>().StartBossGameManager();
		}
		else if(SaveManager.WebDemoMode)
		{
			GameObject.Find("Main Camera").GetComponent<UISceneHandler>().StartEndlessGameManager();
		}
		else
		{
			gameObject.SetActive(true);
			GameObject blur = gameObject.transform.Find("Blur").gameObject;
			GameObject dim = gameObject.transform.Find("Dim").gameObject;
			GameObject image = gameObject.transform.Find("Image").gameObject;
			
			// Resets to invisible at zero scale so the popup animates in on each open.
			blur.GetComponent<Image>().color = Color.clear;
			dim.GetComponent<Image>().color = Color.clear;
			GOMacros.SetScale(image, 0f, 0f, 0f);
			
			LeanTween.color(blur.GetComponent<RectTransform>(), Color.white, .2f);
			LeanTween.color(dim.GetComponent<RectTransform>(), Color.white, .2f);
			LeanTween.scale(image, new Vector3(1f,1f,1f), .2f);
		}
	}
}
