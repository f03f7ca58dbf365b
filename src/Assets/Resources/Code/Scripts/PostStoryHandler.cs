/*
 * Shows the end-of-level popup for campaign levels and handles its buttons. OpenPopup fills in the
 * level label and scores, stores the high score through SagaMapManager and saves it, resets the
 * three star icons to empty, and freezes the stage through the GamePauseHandler found on CanvasUI.
 * When called with end set, it also runs UpdateStars, which awards and animates up to three stars
 * with delayed LeanTween calls and may pay a coin bonus, then fades the buttons back in. Continue,
 * restart and next level each unpause the stage again.
 */
using UnityEngine;
using UnityEngine.UI;
using GAF.Core;
using GAF.Object;
using GAF.Asset;

public class PostStoryHandler : MonoBehaviour
{
	/// <summary>
	/// The character passed to the last OpenPopup or OnContinue call; its input is released there.
	/// </summary>
	private GameObject _lastUnit;
	private GameObject _popup;
	private GamePauseHandler _pauseHandler;
	/// <summary>
	/// Stars earned in the current UpdateStars run, from 1 to 3. It also serves as the delay
	/// multiplier for each star's reveal.
	/// </summary>
	private int _currentStars;
	private AppAds _ads;
	/// <summary>
	/// Number of OnContinue calls since Start; any continue withholds the second star.
	/// </summary>
	private int _continues;

	// Use this for initialization
	void Start ()
	{
		_popup = GameObject.Find ("CanvasTransition").transform.Find ("Popup").gameObject;
		_pauseHandler = GameObject.Find ("CanvasUI").GetComponent<GamePauseHandler> ();
		_continues = 0;
		// AppAds is added only when the object doesn't have one yet.
		if (gameObject.GetComponent<AppAds> () == null) {
			_ads = gameObject.AddComponent<AppAds> ();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	private void UpdateStars ()
	{
		// Both canvases are switched to ScreenSpaceCamera on the main camera before the star
		// effects play, and the loading fade's text is hidden.
		GameObject canvas = GameObject.Find ("CanvasTransition");
		canvas.GetComponent<Canvas> ().renderMode = RenderMode.ScreenSpaceCamera;
		canvas.GetComponent<Canvas> ().worldCamera = Camera.main;
		GameObject.Find ("CanvasTransition").transform.Find ("LoadingFade").Find ("Text").gameObject.SetActive (false);

		canvas = GameObject.Find ("CanvasUI");
		canvas.GetComponent<Canvas> ().renderMode = RenderMode.ScreenSpaceCamera;
		canvas.GetComponent<Canvas> ().worldCamera = Camera.main;

		// Resumes tweens on this object that the pauseAll in PauseGameTime may have paused; the
		// delayed calls below are attached to it.
		LeanTween.resume (gameObject);

		// The first star is always awarded. At 0.33 s per star, it appears after 0.33 s.
		_currentStars = 1;

		// Each reveal swaps in the full sprite, grows the star to full scale and opacity, shrinks
		// and fades its caption, and parents a StarPop particle to the star.
		LeanTween.delayedCall (gameObject, .33f * _currentStars, () => {
			GameObject star = _popup.transform.Find ("PostStoryPopup").Find ("1").gameObject;
			GameObject text = _popup.transform.Find ("PostStoryPopup").Find ("1").Find ("Text").gameObject;
			
			star.GetComponent<Image> ().sprite = AssetManager.Instance.LoadSprite ("UI/Version6/icon_star_exit_full");

			// Resumes any tweens on the star and its caption that were left paused by pauseAll.
			LeanTween.resume (star);
			LeanTween.resume (text);
			LeanTween.scale (star.GetComponent<RectTransform> (), new Vector3 (1, 1, 1), .5f).setEase (LeanTweenType.easeOutCubic);
			LeanTween.color (star.GetComponent<RectTransform> (), new Color (1, 1, 1, 1), .5f);
			LeanTween.scale (text.GetComponent<RectTransform> (), Vector3.zero, .2f);
			LeanTween.alphaText (text.GetComponent<RectTransform> (), 0, .2f);


			GameObject popupInstance = (GameObject)Instantiate (AssetManager.Instance.Load ("Particles/GalakZ/StarPop"), Vector3.zero, Quaternion.identity);
			popupInstance.transform.SetParent (star.GetComponent<RectTransform> (), false);
			GOMacros.SetScale (popupInstance, 1, 1, 1);
		});

		// The second star requires a run with no continues.
		if (_continues == 0) {
			_currentStars++;

			LeanTween.delayedCall (gameObject, .33f * _currentStars, () => {
				GameObject star = _popup.transform.Find ("PostStoryPopup").Find ("2").gameObject;
				GameObject text = _popup.transform.Find ("PostStoryPopup").Find ("2").Find ("Text").gameObject;
				

				star.GetComponent<Image> ().sprite = AssetManager.Instance.LoadSprite ("UI/Version6/icon_star_noDeath_full");

				LeanTween.resume (star);
				LeanTween.resume (text);


				LeanTween.scale (star.GetComponent<RectTransform> (), new Vector3 (1, 1, 1), .5f).setEase (LeanTweenType.easeOutCubic);
				LeanTween.color (star.GetComponent<RectTransform> (), new Color (1, 1, 1, 1), .5f);
				LeanTween.scale (text.GetComponent<RectTransform> (), Vector3.zero, .2f);
				LeanTween.alphaText (text.GetComponent<RectTransform> (), 0, .2f);


				GameObject popupInstance = (GameObject)Instantiate (AssetManager.Instance.Load ("Particles/GalakZ/StarPop"), Vector3.zero, Quaternion.identity);
				popupInstance.transform.SetParent (star.GetComponent<RectTransform> (), false);
				GOMacros.SetScale (popupInstance, 1, 1, 1);
			});
		}

		// The third star requires that no object tagged Rescue is left in the scene.
		GameObject[] rescues = GameObject.FindGameObjectsWithTag ("Rescue");

		if (rescues.Length == 0) {
			_currentStars++;

			// The delay uses the running count. If the second star was missed, the third one shows
			// at 0.66 s instead of 0.99 s.
			LeanTween.delayedCall (gameObject, .33f * _currentStars, () => {
				GameObject star = _popup.transform.Find ("PostStoryPopup").Find ("3").gameObject;
				GameObject text = _popup.transform.Find ("PostStoryPopup").Find ("3").Find ("Text").gameObject;

				star.GetComponent<Image> ().sprite = AssetManager.Instance.LoadSprite ("UI/Version6/icon_star_collect_full");


				LeanTween.resume (star);
				LeanTween.resume (text);
				LeanTween.scale (star.GetComponent<RectTransform> (), new Vector3 (1, 1, 1), .5f).setEase (LeanTweenType.easeOutCubic);

				LeanTween.color (star.GetComponent<RectTransform> (), new Color (1, 1, 1, 1), .5f);
				LeanTween.scale (text.GetComponent<RectTransform> (), Vector3.zero, .2f);
				LeanTween.alphaText (text.GetComponent<RectTransform> (), 0, .2f);


				GameObject popupInstance = (GameObject)Instantiate (AssetManager.Instance.Load ("Particles/GalakZ/StarPop"), Vector3.zero, Quaternion.identity);
				popupInstance.transform.SetParent (star.GetComponent<RectTransform> (), false);
				GOMacros.SetScale (popupInstance, 1, 1, 1);
			});
		}

		// Sector and level numbers are 1-based, hence the minus one.
		SagaMapManager.SectorData sector = SagaMapManager.Instance.Sectors [GameManager.Instance.CurrentSector - 1];
		SagaMapManager.LevelData level = sector.levels [GameManager.Instance.CurrentLevel - 1];
		

		// The bonus pays only when this run earns all three stars and the stored level didn't
		// already have three; this check runs before level.stars is raised below. The bonus shows
		// at 1.32 s, after the last star at 0.99 s, and pays CurrentSector times 100 coins, e.g.
		// 200 in sector 2.
		if (_currentStars == 3 && level.stars != 3) {
			LeanTween.delayedCall (gameObject, 1.32f, () => {
				int amount = GameManager.Instance.CurrentSector * 100;
				GameObject bonus = _popup.transform.Find ("PostStoryPopup").Find("Bonus").gameObject;
				bonus.GetComponentInChildren<Text>().text = "+" + amount;
				LeanTween.resume (bonus);
				LeanTween.scale (bonus.GetComponent<RectTransform> (), new Vector3 (1, 1, 1), .5f).setEase (LeanTweenType.easeOutCubic);
			
				GameObject popupInstance = (GameObject)Instantiate (AssetManager.Instance.Load ("Particles/GalakZ/StarPop"), Vector3.zero, Quaternion.identity);
				popupInstance.transform.SetParent (bonus.GetComponent<RectTransform> (), false);
				GOMacros.SetScale (popupInstance, 1, 1, 1);
				SaveManager.Instance.AddCoins (amount);
			});
		}
		
		// Stored stars and stored score only ever rise.
		if (level.stars < _currentStars) {
			level.stars = _currentStars;
		}
		

		if (level.score < GameManager.Instance.GetCurrentScore ()) {
			level.score = GameManager.Instance.GetCurrentScore ();
		}


		// The changed level is stored back into the sector, and the sector back into Sectors.
		sector.levels [GameManager.Instance.CurrentLevel - 1] = level;
		SagaMapManager.Instance.Sectors [GameManager.Instance.CurrentSector - 1] = sector;
	}

	/// <summary>
	/// With end set, this runs the full results flow with stars and delayed buttons; without it,
	/// the scores are filled in and the popup just scales in.
	/// </summary>
	public void OpenPopup (GameObject lastAlien, bool end = false)
	{
		_lastUnit = lastAlien;
		// A null lastAlien is allowed and skips the input release.
		if (_lastUnit != null) {
			_lastUnit.GetComponent<CharControl> ().ReleaseInput ();
		}

		_popup.transform.Find ("PowerUpPopup").gameObject.SetActive (false);
		_popup.transform.Find ("PausePopup").gameObject.SetActive (false);
		_popup.transform.Find ("GameOverPopup").gameObject.SetActive (false);
		_popup.transform.Find ("PostStoryPopup").gameObject.SetActive (true);
		_popup.transform.Find ("PreAchievements").gameObject.SetActive (false);
		
		SagaMapManager.SectorData sector = SagaMapManager.Instance.Sectors [GameManager.Instance.CurrentSector - 1];
		SagaMapManager.LevelData level = sector.levels [GameManager.Instance.CurrentLevel - 1];
		// Empty suffix appended to the score text.
		string name = "";
		
		_popup.transform.Find ("PostStoryPopup").Find ("Score").Find ("Level").gameObject.GetComponent<Text> ().text = GameManager.Instance.CurrentSector + " - " + GameManager.Instance.CurrentLevel;
		// D6 pads the score to six digits, so 1234 shows as 001234.
		_popup.transform.Find ("PostStoryPopup").Find ("Score").Find ("Coins").gameObject.GetComponent<Text> ().text = GameManager.Instance.GetCurrentScore ().ToString ("D6") + name;
		_popup.transform.Find ("PostStoryPopup").Find ("Best").Find ("Level").gameObject.GetComponent<Text> ().text = GameManager.Instance.CurrentSector + " - " + GameManager.Instance.CurrentLevel;
		level.setHighScore (GameManager.Instance.GetCurrentScore ());
		_popup.transform.Find ("PostStoryPopup").Find ("Best").Find ("Coins").gameObject.GetComponent<Text> ().text = level.score.ToString ("D6");

		// The level and sector are written back before SaveSectors, so the saved data includes
		// this level's high score.
		sector.levels [GameManager.Instance.CurrentLevel - 1] = level;
		SagaMapManager.Instance.Sectors [GameManager.Instance.CurrentSector - 1] = sector;

		SagaMapManager.Instance.SaveSectors ();

		// Star icons are reset to empty here; UpdateStars swaps in the full ones.
		_popup.transform.Find ("PostStoryPopup").Find ("1").gameObject.GetComponent<Image> ().sprite = AssetManager.Instance.LoadSprite ("UI/Version6/icon_star_exit_empty");
		_popup.transform.Find ("PostStoryPopup").Find ("2").gameObject.GetComponent<Image> ().sprite = AssetManager.Instance.LoadSprite ("UI/Version6/icon_star_noDeath_empty");
		_popup.transform.Find ("PostStoryPopup").Find ("3").gameObject.GetComponent<Image> ().sprite = AssetManager.Instance.LoadSprite ("UI/Version6/icon_star_collect_empty");
		
		// The stage is frozen before any star tween is created, so tweens started afterwards
		// aren't caught by its pauseAll.
		_pauseHandler.PauseGameTime (true);

		if (end) {
			// The buttons are hidden until the star sequence ends.
			_popup.transform.Find ("PostStoryPopup").Find ("Quit").gameObject.SetActive (false);
			_popup.transform.Find ("PostStoryPopup").Find ("Restart").gameObject.SetActive (false);
			_popup.transform.Find ("PostStoryPopup").Find ("Next").gameObject.SetActive (false);
			_popup.transform.Find ("PostStoryPopup").Find ("Share").gameObject.SetActive (false);

			// Finishing level 1-3 unlocks endless mode, unless the save already has it unlocked.
			if (GameManager.Instance.CurrentSector == 1 && GameManager.Instance.CurrentLevel == 3 && !SaveManager.Instance.GetEndlessUnlocked ()) {
				GameManager.Instance.EndlessUnlocked ();
			}

			UpdateStars ();
			
			// The buttons return two steps after the last star: with three stars, at 0.33 × 5 =
			// 1.65 s.
			LeanTween.delayedCall (gameObject, .33f * (_currentStars + 2), () => {
				LeanTween.resume (_popup.transform.Find ("PostStoryPopup").Find ("Quit").gameObject);
				LeanTween.resume (_popup.transform.Find ("PostStoryPopup").Find ("Restart").gameObject);
				LeanTween.resume (_popup.transform.Find ("PostStoryPopup").Find ("Next").gameObject);
				LeanTween.resume (_popup.transform.Find ("PostStoryPopup").Find ("Share").gameObject);
			
				// Each button starts fully transparent and fades to opaque over 0.2 s.
				GOMacros.SetColor (_popup.transform.Find ("PostStoryPopup").Find ("Quit").gameObject, 255, 255, 255, 0);
				GOMacros.SetColor (_popup.transform.Find ("PostStoryPopup").Find ("Restart").gameObject, 255, 255, 255, 0);
				GOMacros.SetColor (_popup.transform.Find ("PostStoryPopup").Find ("Next").gameObject, 255, 255, 255, 0);
				GOMacros.SetColor (_popup.transform.Find ("PostStoryPopup").Find ("Share").gameObject, 255, 255, 255, 0);
	
				LeanTween.color (_popup.transform.Find ("PostStoryPopup").Find ("Quit").gameObject.GetComponent<RectTransform> (), new Color (1, 1, 1, 1), .2f);
				LeanTween.color (_popup.transform.Find ("PostStoryPopup").Find ("Restart").gameObject.GetComponent<RectTransform> (), new Color (1, 1, 1, 1), .2f);
				LeanTween.color (_popup.transform.Find ("PostStoryPopup").Find ("Next").gameObject.GetComponent<RectTransform> (), new Color (1, 1, 1, 1), .2f);
				LeanTween.color (_popup.transform.Find ("PostStoryPopup").Find ("Share").gameObject.GetComponent<RectTransform> (), new Color (1, 1, 1, 1), .2f);
		
				_popup.transform.Find ("PostStoryPopup").Find ("Quit").gameObject.SetActive (true);
				_popup.transform.Find ("PostStoryPopup").Find ("Restart").gameObject.SetActive (true);
				
				// Quit and Restart are moved to fixed spots at y = -280, with x = -120 and x = 0.
				_popup.transform.Find ("PostStoryPopup").Find ("Quit").gameObject.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-120, -280);
				_popup.transform.Find ("PostStoryPopup").Find ("Restart").gameObject.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, -280);
				_popup.transform.Find ("PostStoryPopup").Find ("Next").gameObject.SetActive (true);
				_popup.transform.Find ("PostStoryPopup").Find ("Share").gameObject.SetActive (true);
				
				GameManager.Instance.UpdateCampaignLevels ();
			});
		}

		// The popup root is shown, and PostStoryPopup grows from 0 to full scale in 0.15 s.
		_popup.SetActive (true);
		GOMacros.SetScale (_popup.transform.Find ("PostStoryPopup").gameObject, 0, 0, 0);
		LeanTween.scale (_popup.transform.Find ("PostStoryPopup").gameObject, new Vector3 (1, 1, 1), 0.15f);


		// Finishing level 1-1 logs an FTUE analytics event with the continue count.
		if (sector.index == 1 && level.index == 1) {
			AnalyticsManager.Instance.LogFTUEGeneric ("Finish 1-1",_continues);
		}
	}

	public void ClosePopup ()
	{
		// Shows the loading fade and shrinks the panel; the popup root stays active.
		GameObject.Find ("CanvasTransition").transform.Find ("LoadingFade").gameObject.SetActive (true);
		LeanTween.scale (_popup.transform.Find ("PostStoryPopup").gameObject, new Vector3 (0, 0, 0), 0.15f);
	}

	public void OnContinue (GameObject lastAlien)
	{
		_lastUnit = lastAlien;
		
		if (_lastUnit != null) {
			_lastUnit.GetComponent<CharControl> ().ReleaseInput ();
		}
		
		// Unpauses the stage and resets the camera to the last checkpoint.
		_pauseHandler.PauseGameTime (false);
		GameObject.Find ("Main Camera").GetComponent<CameraTarget> ().ResetCamera (GameManager.Instance.LastCheckpoint);
		// Counting the continue here is what later withholds the second star.
		_continues += 1;
		GameManager.Instance.ContinueAlien ();
	}

	public void OnRestart ()
	{
		// The panel shrinks while the stage is unpaused and the level restarts.
		ClosePopup();

		_pauseHandler.PauseGameTime (false);
		GameManager.Instance.RestartCampaignLevel ();
	}

	public void OnNextLevel ()
	{
		ClosePopup ();

		_pauseHandler.PauseGameTime (false);
		GameManager.Instance.NextCampaignLevel ();
	}

	public void OnShare ()
	{
		// Ehdi and Links are shown, and both popups shift 120 units right while sharing.
		GameObject ehdi = _popup.transform.Find ("Ehdi").gameObject;
		GameObject links = _popup.transform.Find ("Links").gameObject;
		
		ehdi.SetActive (true);
		links.SetActive (true);
		GOMacros.translateLocal (_popup.transform.Find ("GameOverPopup").gameObject, 120, 0, 0);
		GOMacros.translateLocal (_popup.transform.Find ("PostStoryPopup").gameObject, 120, 0, 0);
		// The button states are saved first, so the delayed call restores them as they were,
		// including buttons that were hidden.
		bool active1 = _popup.transform.Find ("PostStoryPopup").Find ("Quit").gameObject.activeSelf;
		bool active2 = _popup.transform.Find ("PostStoryPopup").Find ("Restart").gameObject.activeSelf;
		bool active3 = _popup.transform.Find ("PostStoryPopup").Find ("Next").gameObject.activeSelf;
		
		_popup.transform.Find ("PostStoryPopup").Find ("Quit").gameObject.SetActive (false);
		_popup.transform.Find ("PostStoryPopup").Find ("Restart").gameObject.SetActive (false);
		_popup.transform.Find ("PostStoryPopup").Find ("Next").gameObject.SetActive (false);
		_popup.transform.Find ("PostStoryPopup").gameObject.GetComponent<ShareScreenHandler> ().OnShare ();

		// After 1 second everything is put back, including a -120 shift that cancels the +120
		// above.
		LeanTween.delayedCall (1, () => {
			_popup.transform.Find ("PostStoryPopup").Find ("Quit").gameObject.SetActive (active1);
			_popup.transform.Find ("PostStoryPopup").Find ("Restart").gameObject.SetActive (active2);
			_popup.transform.Find ("PostStoryPopup").Find ("Next").gameObject.SetActive (active3);
			links.SetActive (false);
			ehdi.SetActive (false);
			GOMacros.translateLocal (_popup.transform.Find ("GameOverPopup").gameObject, -120, 0, 0);
			GOMacros.translateLocal (_popup.transform.Find ("PostStoryPopup").gameObject, -120, 0, 0);
		});
	}
}
