/*
 * Swaps a UI Image between the active and inactive sprites every second, forever, starting after
 * Delay seconds. Staggered Delay values make neighbouring dots blink in a wave.
 */
using UnityEngine;
using System.Collections;

public class MapDotHandler : MonoBehaviour {
	// Use this for initialization
	void Start () {
		StartCoroutine(spriteLoop());
	}

	IEnumerator spriteLoop() 
	{
		yield return new WaitForSeconds(Delay);
		while (true){
			GetComponent<UnityEngine.UI.Image>().sprite = ActiveDot;

			yield return new WaitForSeconds(1f);

			GetComponent<UnityEngine.UI.Image>().sprite = InactiveDot;

			yield return new WaitForSeconds(1f);
		}
	}

	public Sprite ActiveDot;
	public Sprite InactiveDot;
	public float Delay;
}
