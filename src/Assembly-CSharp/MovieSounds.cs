using UnityEngine;
using System;

//A sound of a movie and the frame it plays at (PopupMovieSounds.SoundList)
[Serializable]
public class MovieSounds
{
	public int Frame;
	public AudioClip Sound;
}
