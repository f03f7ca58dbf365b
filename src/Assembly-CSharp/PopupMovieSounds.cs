using UnityEngine;
using System.Collections.Generic;
using GAF.Core;

public partial class PopupMovieSounds : MonoBehaviour
{
	public MovieSounds[] SoundList;

	private GAFMovieClip _clip;
	private GAFBakedMovieClip _bakedClip;

	private Dictionary<int, List<AudioClip>> _soundsPerFrame;

	void playSound( GAFInternal.Core.GAFBaseClip clip )
	{
		List<AudioClip> clips = _soundsPerFrame [(int)clip.currentFrameNumber];

		foreach (AudioClip clip2 in clips) {
			AudioManager.Instance.PlayOneShot (clip2, 1.0f);
		}
	}
}
