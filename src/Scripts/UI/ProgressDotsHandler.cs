/*
 * Shows a loading indicator that lights six named child images in turn. Each enable rebuilds the
 * list, clears the colours, adds a hover bob and starts an endless coroutine. The coroutine moves
 * to the next image every 0.128 s.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ProgressDotsHandler : MonoBehaviour
{
	private List<GameObject> _dots = new List<GameObject>();
	private int _currentIndex = 0;

	private void Awake()
	{
	}

	private void Start()
	{
	}

	private void OnEnable()
	{
		initDots();
		StartCoroutine(spinDots());
	}

	private void OnDisable()
	{
	}

	private void initDots()
	{
		_dots.Clear();
		_dots.Add(gameObject.transform.Find("Ehdi").gameObject);
		_dots.Add(gameObject.transform.Find("Matta").gameObject);
		_dots.Add(gameObject.transform.Find("Queen").gameObject);
		_dots.Add(gameObject.transform.Find("Lucy").gameObject);
		_dots.Add(gameObject.transform.Find("Ballsy").gameObject);
		_dots.Add(gameObject.transform.Find("Raffa").gameObject);

		foreach(GameObject go in _dots)
		{
			go.GetComponent<Image>().color = Color.clear;
			if (!go.GetComponent<UIHover>()) go.AddComponent<UIHover>();
			
			// Cancels tweens left over from an earlier enable, so old fades don't overwrite the
			// new cycle.
			LeanTween.cancel(go);
		}
	}

	private IEnumerator spinDots()
	{
		while(true)
		{
			RectTransform rt = _dots[_currentIndex].GetComponent<RectTransform>();
			// Fades in over 0.256 s, then fades out over 0.128*3 = 0.384 s, since 6/2 is integer
			// division. With new images starting every 0.128 s, several images glow at once as a
			// trailing tail.
			LeanTween.color(rt, Color.white, .128f * 2f).setOnComplete(
				delegate()
				{
					LeanTween.color(rt, Color.clear, .128f * (float)(_dots.Count / 2));
				});
			
			_currentIndex++;
			// Wraps 5 back to 0. The index is not reset on enable, so the cycle resumes where it
			// left off.
			_currentIndex %= _dots.Count;
			yield return new WaitForSeconds(.128f);
		}
	}

	private void Update()
	{
	}
}
