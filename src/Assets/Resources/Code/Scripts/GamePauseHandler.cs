/*
 * Runs the in-game pause. The back key, an application pause or a direct call opens the pause
 * popup, which freezes the stage through PauseGameTime and pauses background audio; ClosePopup
 * undoes both. PauseGameTime records each enabled behaviour, playing particle system and animator
 * rig under GameStage in three lists, so unpausing restarts only what it stopped. A static
 * Instance set in Awake lets other scripts reach the handler. Start must run before the popup
 * methods, because it finds the popup and audio icon they use.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using GAF.Asset;
using GAF.Core;
using GAF.Object;

public class GamePauseHandler : MonoBehaviour
{
	private GameObject _popup;
	private Image _audioImage;
	/// <summary>
	/// True from OpenPopup until the close tween finishes, so a second open during the shrink
	/// animation is ignored.
	/// </summary>
	private bool _popupOpened;
	public static GamePauseHandler Instance
	{
		get
		{
			return _instance;
		}
	}
	/// <summary>
	/// Set through WillWatchAd and cleared on unpause; while it is true, an application pause won't
	/// open the popup.
	/// </summary>
	private bool _watchingAd;
	private static GamePauseHandler _instance;

	//pause behaviors
	private bool _paused = false;
	private List<MonoBehaviour> _pausedBehaviors = new List<MonoBehaviour>(); //behaviors that were enabled and were paused
	private List<ParticleSystem> _pausedParticles = new List<ParticleSystem>(); //particle systems that were active and were paused
	private List<AnimatorBase> _pausedAnimatorRigs = new List<AnimatorBase>(); //animator rigs that were active and were paused

	void Awake(){
		// Awake runs before any Start in the scene, so other scripts can use Instance from their
		// own Start.
		_instance = this;
	}
	// Use this for initialization
	void Start () {
		_popup = GameObject.Find("CanvasTransition").transform.Find ("Popup").gameObject;
		_audioImage = _popup.transform.Find("PausePopup").Find("Image").Find("Sound").Find("Image").GetComponent<Image>();
		updateAudioIcon();

		GameObject.Find("CanvasGamepad").transform.Find ("Controls").gameObject.GetComponent<VirtualPadHandler>().Init();
		_popupOpened = false;
	}

	void OnDestroy(){
		// Cleared so Instance doesn't keep pointing at a destroyed handler after a scene change.
		_instance = null;
	}

	// Update is called once per frame
	void Update () {
		// In Unity the Android back key arrives as Escape; it is ignored while an
		// AndroidBackButtonPopup instance exists.
		if(Input.GetKeyDown(KeyCode.Escape) && AndroidBackButtonPopup.Instance == null){
			doBackAction();
		}

	}

	public void WillWatchAd(bool b){
		_watchingAd = b;
	}
	public void PauseGameTime(bool pause){
		// The _paused guard makes a repeated pause or resume call a no-op, so a second pause can't
		// overwrite the lists and a second resume can't replay them.
		if(pause && !_paused){
			_paused = true;

			//clear our collections
			_pausedBehaviors.Clear();
			_pausedBehaviors.TrimExcess();
			_pausedParticles.Clear();
			_pausedParticles.TrimExcess();
			_pausedAnimatorRigs.Clear();
			_pausedAnimatorRigs.TrimExcess();

			LeanTween.pauseAll();

			GameObject gameStage = GameObject.Find ("GameStage");
			// Without a GameStage the method returns with _paused already true and LeanTween
			// paused, so a later PauseGameTime(false) still resumes the tweens, with empty lists.
			if(gameStage == null) return;
			Transform[] objects = gameStage.GetComponentsInChildren<Transform> ();
			foreach(var o in objects){
				//pause all the behaviors
				MonoBehaviour[] behaviors = o.gameObject.GetComponents<MonoBehaviour>();
				foreach(var b in behaviors){
					Renderer r = o.GetComponent<Renderer>();
					// Only behaviours that are enabled now are disabled and recorded, so ones that
					// were already off stay off after resume.
					if(b.enabled && b != r){
						//remember this as a behaviour that needs to be re-enabled
						_pausedBehaviors.Add(b);
						b.enabled = false;
					}
				}

				//pause all the particles
				ParticleSystem particle = o.GetComponent<ParticleSystem>();
				if(particle != null && particle.isPlaying){
					_pausedParticles.Add(particle);
					particle.Pause(true);
				}

				//pause all the anim rigs
				AnimatorBase anim = o.GetComponent<AnimatorBase>();
				// Every rig found is recorded whether or not it was running, and every one is
				// resumed on unpause.
				if(anim != null){
					_pausedAnimatorRigs.Add(anim);
					anim.Resume(false);	//"Resume" really just pauses it
				}
			}

		}else if(!pause && _paused){
			// Resuming also ends the ad-watching state.
			_watchingAd = false;
			_paused = false;

			LeanTween.resumeAll();

			//re-enable the behaviours
			foreach(var b in _pausedBehaviors){
				// Objects destroyed while paused compare equal to null in Unity and are skipped.
				if(b != null){
					b.enabled = true;
				}
			}
			//clear our collections
			_pausedBehaviors.Clear();
			_pausedBehaviors.TrimExcess();

			//re-play the particles
			foreach(var particle in _pausedParticles){
				if(particle != null){
					particle.Play(true);
				}
			}
			//clear our collections
			_pausedParticles.Clear();
			_pausedParticles.TrimExcess();

			//re-play the anim rigs
			foreach(var anim in _pausedAnimatorRigs){
				if(anim != null){
					anim.Resume(true);
				}
			}
			//clear our collections
			_pausedAnimatorRigs.Clear();
			_pausedAnimatorRigs.TrimExcess();
		}
	}

	public void OpenPopup(){
		if(_popupOpened) return;
		GameObject charCam = GameObject.Find("Main Camera").GetComponent<CameraTarget>().targetObject;
		charCam.GetComponent<CharControl> ().ReleaseInput ();
		// PausePopup is the only panel left active under the popup root.
		_popup.transform.Find("PowerUpPopup").gameObject.SetActive(false);
		_popup.transform.Find("PausePopup").gameObject.SetActive(true);
		_popup.transform.Find("GameOverPopup").gameObject.SetActive(false);
		_popup.transform.Find("PostStoryPopup").gameObject.SetActive(false);
		_popup.transform.Find("PreAchievements").gameObject.SetActive(false);

		PauseGameTime(true);

		_popup.SetActive(true);
		// The scale tween starts after PauseGameTime(true), so the pauseAll there doesn't freeze
		// it. It grows the panel from 0 to 1 in 0.15 s, and cancel drops any close tween still
		// running on the panel.
		GOMacros.SetScale(_popup.transform.Find("PausePopup").gameObject, 0, 0, 0);
		LeanTween.cancel(_popup.transform.Find("PausePopup").gameObject);
		LeanTween.scale(_popup.transform.Find("PausePopup").gameObject, new Vector3(1, 1, 1), 0.15f);


		AudioManager.Instance.PauseBackground (true);
		_popupOpened = true;
	}

	public void ClosePopup(){
		if(!_popupOpened) return;
		// Unpausing first resumes LeanTween, so the shrink tween below runs; _popupOpened and the
		// popup root stay set until that tween completes.
		PauseGameTime(false);

		LeanTween.cancel(_popup.transform.Find("PausePopup").gameObject);
		LeanTween.scale(_popup.transform.Find("PausePopup").gameObject, new Vector3(0, 0, 0), 0.15f).setOnComplete(()=>{
			_popup.SetActive(false);
			_popupOpened = false;
		});
		AudioManager.Instance.PauseBackground (false);
	}

	public void OnApplicationPause(){
		// Opens the pause popup only if no popup is showing, no PopupContinue clone exists and no
		// ad is being watched.
		if(!_popupOpened && !_popup.activeSelf && GameObject.Find("PopupContinue(Clone)") == null && !_watchingAd){
			OpenPopup();
		}
	}

	public void OnApplicationFocus(){
	}

	/// <summary>
	/// Works as a toggle: it opens the popup when neither the flag nor the popup root is set and
	/// closes it when both are. In a mixed state, such as during the close animation, it does
	/// nothing.
	/// </summary>
	private void doBackAction(){
		//do the same as when we press home
		if(!_popupOpened && !_popup.activeSelf)
		{
			OpenPopup();
		}
		else if(_popupOpened && _popup.active){
			ClosePopup();
		}
	}

	public void QuitConfirm(){
		//go to Loading
		GameObject q = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupConfirm"), Vector3.zero, Quaternion.identity);
		q.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
		List<string> remarks = new List<string>();
		remarks.Add(LocalizableText.getLocalTextAt("pause_quit_mes1"));
		remarks.Add(LocalizableText.getLocalTextAt("pause_quit_mes2"));
		remarks.Add(LocalizableText.getLocalTextAt("pause_quit_mes3"));
		remarks.Add(LocalizableText.getLocalTextAt("pause_quit_mes4"));

		// Random.Range with int arguments excludes the upper bound, so one of the four remarks,
		// index 0 to 3, is picked.
		q.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("pause_quit"),remarks[UnityEngine.Random.Range(0,remarks.Count)]);
		// Only a confirm callback is given, and confirming runs QuitGame.
		q.GetComponent<PopupConfirmHandler>().SetCallBacks(QuitGame,null);
	}

	public void QuitGame(){
		// Closing first unpauses the stage and the background audio before the scene switch.
		ClosePopup();

		SaveManager.Instance.SetRatingPlays (SaveManager.Instance.GetRatingPlays () + 1);
		GameManager.Instance.OnGameOver();
		// Campaign games return to MapScreen; any other mode returns to MainMenu.
		if(GameManager.Instance.Mode == GameMode.CAMPAIGN){
			GameObject.Find("Main Camera").GetComponent<UISceneHandler>().LoadNewSceneWithTransition("MapScreen");
		}else{
			GameObject.Find("Main Camera").GetComponent<UISceneHandler>().LoadNewSceneWithTransition("MainMenu");
		}
	}

	public void ToggleSound(){
		AudioManager.Instance.ToggleSound ();
		updateAudioIcon ();
	}

	private void updateAudioIcon(){
		// The icon follows the saved audio flag, so after ToggleSound it shows the new state.
		if(SaveManager.Instance.GetAudioOn ()) {
			_audioImage.sprite = AssetManager.Instance.LoadSprite ("UI/Version6/img_audio_on");
		} else {
			_audioImage.sprite = AssetManager.Instance.LoadSprite ("UI/Version6/img_audio_off");
		}
	}

}
