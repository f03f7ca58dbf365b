/*
 * Plays the sounds tied to a clip's current frame. It looks up that frame's list in
 * _soundsPerFrame and plays each sound once at full volume through AudioManager.
 */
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

		foreach (AudioClip sound in clips) {
			AudioManager.Instance.PlayOneShot (sound, 1.0f);
		}
	}
}
