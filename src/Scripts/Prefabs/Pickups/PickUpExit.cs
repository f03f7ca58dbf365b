/*
 * Marks the stage exit ready when a player who takes input comes within 5 units; in BOSSRUSH mode
 * no object tagged Enemy may remain. doExit then runs the clear sequence once: it pauses game
 * time, halves the time scale, zooms the camera and opens then closes the Clear banner. After a
 * wait it restores time and hands off to the next step for the game mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// The next stage
public class PickUpExit : PickUpBase {
	
	private bool _didPickup;
	private bool _gameEnded;

	private Renderer _renderer;

	// Use this for initialization
	void Start ()
	{
		_didPickup = false;
		_gameEnded = false;
		
		_renderer = gameObject.GetComponent<Renderer>();
	}

	void FixedUpdate ()
	{
		// The whole check, including the enemy search, runs only while visible and until the exit
		// is ready.
		if(!_renderer.isVisible)
		{
			return;
		}

		if(_didPickup)
		{
			return;
		}

		GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
		Collider2D playerHit = Physics2D.OverlapCircle(transform.position, 5.0f, 1 << LayerMask.NameToLayer("Players"));
		
		bool willKill = GameManager.Instance.Mode != GameMode.BOSSRUSH || enemies.Length == 0;

		Collider2D hit = playerHit;

		if(hit != null && hit.gameObject.GetComponent<CharControl>() && hit.gameObject.GetComponent<CharControl>().ReceivePlayerInput && willKill)
		{
			_didPickup = true;
			_owner = hit.gameObject;
			
			GameObject pointInidicator = (GameObject)Instantiate(AssetManager.Instance.Load("LightFlare"));
			pointInidicator.transform.SetParent(gameObject.transform);
			pointInidicator.SetScale(2.0f, 2.0f, 1.0f);
			pointInidicator.SetColor(0, 181, 138, 255);
			pointInidicator.transform.localPosition = new Vector3(0, -2, 0);

			gameObject.GetComponentInChildren<TextMesh>().text = LocalizableText.getLocalTextAt("exit_ready");
		}
	}

	// Temp stage exit
	public bool doExit()
	{
		// Returns false before the exit is ready or once the sequence has begun, so a second call
		// does nothing.
		if(!_didPickup || _gameEnded)
			return false;



		GamePauseHandler pause = GameObject.Find("CanvasUI").GetComponent<GamePauseHandler>();
		pause.PauseGameTime(true);

		_gameEnded = true;

		if(GameObject.Find("CanvasTransition"))
		{
			GameObject.Find("CanvasTransition").GetComponent<LoadingTransition>().StartTransition(false);
			GameObject.Find("CanvasTransition").transform.Find("LoadingFade").Find("Text").gameObject.SetActive(false);

			GameObject clearBanner = GameObject.Find("CanvasTransition").transform.Find("Clear").gameObject;
			clearBanner.SetActive(true);
			// The banner starts with a Y scale of 0 so that stageClear can tween it open after the
			// frame ends.
			clearBanner.SetScale(1, 0, 1);
		}
		
		gameObject.GetComponent<Renderer>().sortingLayerName = "Characters";
		gameObject.GetComponent<Renderer>().sortingOrder = -2;


		// WaitForSeconds counts scaled time, so while the scale stays 0.5 the 0.4 s and 0.66 s
		// waits below take about 0.8 s and 1.32 s of real time.
		Time.timeScale = 0.5f;
		
		GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraTarget>().ZoomCamera(4, 0.33f, gameObject.transform.Find("Text").gameObject);
		StartCoroutine(stageClear());
		StartCoroutine(stageClearEnd());
		StartCoroutine(didExit());
		
		AudioManager.Instance.PlayOneShot((AudioClip)AssetManager.Instance.Load("Audio/powerup"), 1.0f);
		return true;
	}

	IEnumerator stageClear()
	{
		// Achievements
		AchievementManager.Instance.AddAchievementCounter(AchievementManager.ACHIEVEMENT_STAGES, 1);
		
		yield return new WaitForEndOfFrame();
		
		if(GameObject.Find("CanvasTransition") && GameObject.Find("CanvasTransition").transform.Find("Clear"))
		{
			GameObject clear = GameObject.Find("CanvasTransition").transform.Find("Clear").gameObject;
			LeanTween.scaleY(clear, 1.0f, 0.1f);
		}
	}
	
	IEnumerator stageClearEnd()
	{
		// Closes the banner 0.4 s after the sequence starts, shrinking its Y scale back to 0 over
		// 0.1 s.
		yield return new WaitForSeconds(0.4f);
		
		if(GameObject.Find("CanvasTransition") && GameObject.Find("CanvasTransition").transform.Find("Clear"))
		{
			GameObject clear = GameObject.Find("CanvasTransition").transform.Find("Clear").gameObject;
			LeanTween.scaleY(clear, 0.0f, 0.1f);
		}
	}
	
	IEnumerator didExit()
	{
		// The handler is found before the wait and used after it to release the pause.
		GamePauseHandler pause = GameObject.Find("CanvasUI").GetComponent<GamePauseHandler>();

		yield return new WaitForSeconds(0.66f);
		
		pause.PauseGameTime(false);
		
		Time.timeScale = 1.0f;
		// In ENDLESS mode a CurrentLevel of 7 gives 8 % 4 == 0 and shows the power-up popup. A
		// CurrentLevel of 5 gives 2, so the scene ends unless web demo mode is on, in which case
		// the game over popup opens.
		if(GameManager.Instance.Mode == GameMode.ENDLESS)
		{
			// Level 3-7-11-15-19-23
			if((GameManager.Instance.CurrentLevel + 1) % 4 == 0)
			{
				PowerUpScreenHandler powerHandler = GameObject.Find("CanvasUI").GetComponent<PowerUpScreenHandler>();
				powerHandler.ShowPopUp(_owner, true);
			}
			else
			{
				if(SaveManager.WebDemoMode && GameManager.Instance.CurrentLevel == 5)
				{
					GameOverHandler gameOver = GameObject.Find("CanvasUI").GetComponent<GameOverHandler>();
					gameOver.OpenPopup(_owner);
				}
				else
				{
					GameManager.Instance.OnSceneEnd();
				}
			}
		}
		else if(GameManager.Instance.Mode == GameMode.CAMPAIGN)
		{
			// Campaign stages end in the post-story popup for the exiting player; any mode other
			// than these three does nothing further here.
			PostStoryHandler postStory = GameObject.Find("CanvasUI").GetComponent<PostStoryHandler>();
			postStory.OpenPopup(_owner, true);
		}
		else if(GameManager.Instance.Mode == GameMode.BOSSRUSH)
		{
			GameManager.Instance.OnSceneEnd();
		}
	}
}
