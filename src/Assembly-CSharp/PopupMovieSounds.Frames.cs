using UnityEngine;
using System.Collections.Generic;
using GAF.Core;

public partial class PopupMovieSounds {

	//Groups the sounds of SoundList by frame and has the movie's clip call playSound on each of those frames
	void Start()
	{
		_clip = gameObject.GetComponent<GAFMovieClip>();
		_bakedClip = gameObject.GetComponent<GAFBakedMovieClip>();
		GAFInternal.Core.GAFBaseClip clip = _clip != null ? (GAFInternal.Core.GAFBaseClip)_clip : _bakedClip;

		_soundsPerFrame = new Dictionary<int, List<AudioClip>>();
		foreach (MovieSounds sound in SoundList) {
			if (!_soundsPerFrame.ContainsKey(sound.Frame)) {
				_soundsPerFrame[sound.Frame] = new List<AudioClip>();
				clip.addTrigger(playSound, (uint)sound.Frame);
			}
			_soundsPerFrame[sound.Frame].Add(sound.Sound);
		}
	}
}
