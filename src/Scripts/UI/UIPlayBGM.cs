/*
 * Adds an AudioManager to "Main Camera" if it has none, then plays Clip as background music at
 * 0.33.
 */
using UnityEngine;

public class UIPlayBGM : MonoBehaviour
{
	public AudioClip Clip;

	private void Start()
	{
		if (GameObject.Find("Main Camera").GetComponent<AudioManager>() == null) 
		{
			GameObject.Find("Main Camera").AddComponent<AudioManager>();
		}
		AudioManager.Instance.PlayBackground(Clip, .33f);
	}

	private void Update()
	{
		
	}
}
