/*
 * Animates a four-armed reticle. The arms start 1.4 units out and invisible, slide in to 0.7 while
 * fading in, then dim to 0.15 alpha as their glow fades out. The whole reticle spins while it
 * lives. RemoveSelf reverses the slide and fade, then destroys the object.
 */
using UnityEngine;

public class ReticleAnimations : MonoBehaviour {
	private GameObject _left;
	private GameObject _down;
	private GameObject _right;
	private GameObject _up;

	/// <summary>
	/// Sets the starting positions and transparent colors in Awake, so Start's tweens begin from
	/// them.
	/// </summary>
	void Awake() {
		_left = gameObject.transform.Find("Left").gameObject;
		_down = gameObject.transform.Find("Down").gameObject;
		_right = gameObject.transform.Find("Right").gameObject;
		_up = gameObject.transform.Find("Up").gameObject;
		
		_left.transform.localPosition = new Vector3(-1.4f, 0);
		_down.transform.localPosition = new Vector3(0, -1.4f);
		_right.transform.localPosition = new Vector3(1.4f, 0);
		_up.transform.localPosition = new Vector3(0, 1.4f);
		
		GOMacros.SetColor(_left, 255, 255, 255, 0);
		GOMacros.SetColor(_down, 255, 255, 255, 0);
		GOMacros.SetColor(_right, 255, 255, 255, 0);
		GOMacros.SetColor(_up, 255, 255, 255, 0);
	}
	
	// Use this for initialization
	void Start () {
		LeanTween.color(_left, new Color(1f,1f,1f,1f), 0.3f);
		LeanTween.color(_down, new Color(1f,1f,1f,1f), 0.3f);
		LeanTween.color(_right, new Color(1f,1f,1f,1f), 0.3f);
		LeanTween.color(_up, new Color(1f,1f,1f,1f), 0.3f);
		
		// Delayed 0.7 s so the 0.3 s fade-in above finishes first; the arms settle at 0.15 alpha
		// and each arm's Glow child fades out fully.
		LeanTween.color(_left, new Color(1f,1f,1f,0.15f), 0.3f).setDelay(.7f);
		LeanTween.color(_down, new Color(1f,1f,1f,0.15f), 0.3f).setDelay(.7f);
		LeanTween.color(_right, new Color(1f,1f,1f,0.15f), 0.3f).setDelay(.7f);
		LeanTween.color(_up, new Color(1f,1f,1f,0.15f), 0.3f).setDelay(.7f);
		
		LeanTween.color(_left.transform.Find("Glow").gameObject, new Color(1f,1f,1f,0f), 0.3f).setDelay(.7f);
		LeanTween.color(_down.transform.Find("Glow").gameObject, new Color(1f,1f,1f,0f), 0.3f).setDelay(.7f);
		LeanTween.color(_right.transform.Find("Glow").gameObject, new Color(1f,1f,1f,0f), 0.3f).setDelay(.7f);
		LeanTween.color(_up.transform.Find("Glow").gameObject, new Color(1f,1f,1f,0f), 0.3f).setDelay(.7f);
		
		// Arms move from 1.4 to 0.7 in the same 0.3 s as the fade-in.
		LeanTween.moveLocalX(_left, -0.7f, 0.3f);
		LeanTween.moveLocalX(_right, 0.7f, 0.3f);
		LeanTween.moveLocalY(_up, 0.7f, 0.3f);
		LeanTween.moveLocalY(_down, -0.7f, 0.3f);
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 eulerAngles = gameObject.transform.eulerAngles;
		// Turns -75 degrees per second around z, scaled by frame time so the speed does not depend
		// on frame rate.
		eulerAngles.z += -75 * Time.deltaTime;
		gameObject.transform.eulerAngles = eulerAngles;
	}
	
	
	/// <summary>
	/// After a 0.15 s delay, fades the arms to zero and moves them back out to 1.4 over 0.3 s; when
	/// the down arm's tween ends, the reticle is destroyed 0.016 s later.
	/// </summary>
	public void RemoveSelf() {
		LeanTween.color(_left, new Color(1f,1f,1f,0f), 0.3f).setDelay(.15f);
		LeanTween.color(_down, new Color(1f,1f,1f,0f), 0.3f).setDelay(.15f);
		LeanTween.color(_right, new Color(1f,1f,1f,0f), 0.3f).setDelay(.15f);
		LeanTween.color(_up, new Color(1f,1f,1f,0f), 0.3f).setDelay(.15f);
		
		LeanTween.moveLocalX(_left, -1.4f, 0.3f).setDelay(.15f);
		LeanTween.moveLocalX(_right, 1.4f, 0.3f).setDelay(.15f);
		LeanTween.moveLocalY(_up, 1.4f, 0.3f).setDelay(.15f);
		LeanTween.moveLocalY(_down, -1.4f, 0.3f).setDelay(.15f).setOnComplete(delegate() { Destroy(gameObject, 0.016f); });
	}
}
