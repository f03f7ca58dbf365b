/*
 * Bobs the element 10 units up and back down, 2 s each way with easeOutQuad, forever. It starts
 * after a random 0–1 s delay, so several elements move out of phase. The rest position is captured
 * in Start.
 */
using UnityEngine;

public class UIHover : MonoBehaviour
{
	private Vector2 _startPos;

	private void Start()
	{
		_startPos = gameObject.GetComponent<RectTransform>().anchoredPosition;
		LeanTween.delayedCall(
			Random.Range(0f, 1f)
			, delegate()
			{
				hover();		
			}
			);
	}

	private void Update()
	{
		
	}

	private void hover()
	{
		// Both delegates are declared first so each can refer to the other, forming an endless
		// up/down chain.
		System.Action up = delegate(){};
		System.Action down = delegate(){};

		up = delegate()
		{
			// The chain stops once the object has been destroyed.
			if (gameObject == null)
			{
				return;
			}

			LeanTween.move(gameObject.GetComponent<RectTransform>(), _startPos + new Vector2(0f, 10f), 2f).setEase(LeanTweenType.easeOutQuad).setOnComplete(down);
		};

		down = delegate()
		{
			if (gameObject == null)
			{
				return;
			}

			LeanTween.move(gameObject.GetComponent<RectTransform>(), _startPos + new Vector2(0f, 0f), 2f).setEase(LeanTweenType.easeOutQuad).setOnComplete(up);
		};

		up();
	}
}
