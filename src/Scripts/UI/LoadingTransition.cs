/*
 * Slides two door panels apart or together across the screen while a loading overlay fades out or
 * in. Start puts the doors and overlay into their first state from InitialOut. After 0.2 s it may
 * call StartTransition, which opens the doors automatically. StartTransition picks the door
 * sprite, sets the start and target offsets, starts alpha tweens on the overlay and its children,
 * and arms Update. Update eases the doors over 0.33 s and hides them once an opening run ends. The
 * position, timer and flag fields are the state that StartTransition and Update share.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingTransition : MonoBehaviour
{
	public GameObject DoorLeft, DoorRight, FadeLoad;
	public bool InitialOut = true, InitialAnimate = true;

	/// <summary>
	/// Horizontal door offsets: the left door is placed at minus the value and the right door at
	/// plus it, so going from 448 to 1280 moves both doors outward.
	/// </summary>
	private float _prevPos, _targetPos;
	private bool _willUpdate;
	private float _currentTime;
	private bool _transitionIn;

	private void Start()
	{
		_willUpdate = false;
		_currentTime = 0f;

		// The progress bar starts at zero width on every start and every transition.
		FadeLoad.transform.Find("Bar").localScale = new Vector3(0f, 1f, 1f);

		if (InitialOut)
		{
			// With InitialOut the doors start closed at 448 and the overlay is fully opaque, so
			// the scene opens from a covered screen.
			_prevPos = 448;
			_targetPos = 1280;

			DoorLeft.SetActive(true);
			DoorRight.SetActive(true);
			FadeLoad.SetActive(true);

			GOMacros.SetColor(FadeLoad, 255, 255, 255, 255);
			GOMacros.SetColor(FadeLoad.transform.Find("Dim").gameObject, 255, 255, 255, 255);
			GOMacros.SetColor(FadeLoad.transform.Find("Text").gameObject, 255, 255, 255, 255);
			GOMacros.SetColor(FadeLoad.transform.Find("Bar").gameObject, 255, 255, 255, 255);
			GOMacros.SetColor(FadeLoad.transform.Find("BarBG").gameObject, 255, 255, 255, 255);
		}
		else
		{
			_prevPos = 1280;
			_targetPos = 448;

			DoorLeft.SetActive(false);
			DoorRight.SetActive(false);
			FadeLoad.SetActive(false);

			GOMacros.SetColor(FadeLoad, 255, 255, 255, 0);
			GOMacros.SetColor(FadeLoad.transform.Find("Dim").gameObject, 255, 255, 255, 0);
			GOMacros.SetColor(FadeLoad.transform.Find("Text").gameObject, 255, 255, 255, 0);
			GOMacros.SetColor(FadeLoad.transform.Find("Bar").gameObject, 255, 255, 255, 0);
			GOMacros.SetColor(FadeLoad.transform.Find("BarBG").gameObject, 255, 255, 255, 0);
		}

		// The doors are mirrored around the centre, using the start offset until Update moves
		// them.
		DoorLeft.GetComponent<RectTransform>().anchoredPosition = new Vector2(-_prevPos, 0f);
		DoorRight.GetComponent<RectTransform>().anchoredPosition = new Vector2(_prevPos, 0f);


		StartCoroutine(initOut());
	}

	private IEnumerator initOut()
	{
		yield return new WaitForSeconds(.2f);
		// The automatic opening needs both flags; with InitialOut false the doors stay inactive
		// until StartTransition is called.
		if (InitialOut && InitialAnimate)
		{
			StartTransition(true);
		}
	}

	public void StartTransition(bool transitionIn)
	{
		FadeLoad.transform.Find("Bar").localScale = new Vector3(0f, 1f, 1f);

		Sprite loading = AssetManager.Instance.LoadSprite("Sprites/Stages/Stage" + GameManager.Instance.TileSet + "/loading");
		// When TileSet is larger than the number of sectors, the Stage1 sprite replaces the one
		// already loaded.
		if (GameManager.Instance.TileSet > SagaMapManager.Instance.Sectors.Count)
		{
			loading = AssetManager.Instance.LoadSprite("Sprites/Stages/Stage1/loading");		
		}

		DoorLeft.GetComponent<Image>().sprite = loading;
		DoorRight.GetComponent<Image>().sprite = loading;

		DoorLeft.SetActive(true);
		DoorRight.SetActive(true);
		_transitionIn = transitionIn;
		if (transitionIn)
		{
			_prevPos = 448;
			_targetPos = 1280;

			LeanTween.alpha(FadeLoad.GetComponent<RectTransform>(), 0f, .2f);
			LeanTween.alpha(FadeLoad.transform.Find("Dim").gameObject.GetComponent<RectTransform>(), 0f, .2f);
			// All five fades last 0.2 s, but only this Text tween deactivates FadeLoad when it
			// completes.
			LeanTween.alpha(FadeLoad.transform.Find("Text").gameObject.GetComponent<RectTransform>(), 0f, .2f).setOnComplete(delegate()
			{
				FadeLoad.SetActive(false);
			});

			LeanTween.alpha(FadeLoad.transform.Find("Bar").gameObject.GetComponent<RectTransform>(), 0f, .2f);
			LeanTween.alpha(FadeLoad.transform.Find("BarBG").gameObject.GetComponent<RectTransform>(), 0f, .2f);
		}
		else
		{
			_prevPos = 1280;
			_targetPos = 448;

			FadeLoad.SetActive(true);
			// When closing, the overlay, Dim and Text fade in after a 0.3 s delay, near the end of
			// the 0.33 s door motion. Bar and BarBG fade in at once.
			LeanTween.alpha(FadeLoad.GetComponent<RectTransform>(), 1f, .2f).setDelay(.3f);
			LeanTween.alpha(FadeLoad.transform.Find("Dim").gameObject.GetComponent<RectTransform>(), 1f, .2f).setDelay(.3f);
			LeanTween.alpha(FadeLoad.transform.Find("Text").gameObject.GetComponent<RectTransform>(), 1f, .2f).setDelay(.3f);

			LeanTween.alpha(FadeLoad.transform.Find("Bar").gameObject.GetComponent<RectTransform>(), 1f, .2f);
			LeanTween.alpha(FadeLoad.transform.Find("BarBG").gameObject.GetComponent<RectTransform>(), 1f, .2f);
		}

		_currentTime = 0f;
		// Resetting the timer restarts Update's easing, even if an earlier transition is still
		// running.
		_willUpdate = true;
	}

	private void Update()
	{
		if (_willUpdate && _currentTime <= .33f)
		{
			_currentTime += Time.deltaTime;
			
			float time = _currentTime;
			float duration = .33f;
			float interval = _targetPos - _prevPos;
			float m = _prevPos;
			float c = 0f;
			
			// This is a quadratic ease-in-out, with time scaled to 0..2 over the duration. For 448
			// to 1280 the interval is 832: at the midpoint, time 1 gives 416*1+448 = 864. At the
			// end, time 2 becomes 1, giving -416*(1*(-1)-1)+448 = 1280.
			time /= duration / 2f;
			if (time < 1f)
			{
				c = interval / 2f * time * time + m;
			}
			else 
			{
				time--;
				c = -interval / 2f * (time * (time - 2f) - 1f) + m;
			}
			
			DoorLeft.GetComponent<RectTransform>().anchoredPosition = new Vector2(-c, 0f);
			DoorRight.GetComponent<RectTransform>().anchoredPosition = new Vector2(c, 0f);	
		}

		// After 0.33 s the easing stops. Opening runs hide the doors, while closing runs leave
		// them covering the screen.
		if (_currentTime > .33f)
		{
			_willUpdate = false;

			if (_transitionIn)
			{
				DoorLeft.SetActive(false);
				DoorRight.SetActive(false);
			}
		}
	}
}
