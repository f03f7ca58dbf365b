/*
 * Plays music on one looping AudioSource and sound effects on a pool of AudioSources on the same
 * GameObject. Awake registers the object as the singleton and reads the saved on/off setting.
 * Start rebuilds the pool with six sources, and findFree grows it when all are busy. Toggling
 * sound also mutes or restores AudioListener globally.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour
{
	private static AudioManager _instance = null;
	/// <summary>
	/// Logs and returns null until some instance's Awake has run.
	/// </summary>
	public static AudioManager Instance
	{
		get
		{
			if( _instance == null )
			{
				Trace.Log( "NULL AUDIO MANAGER" );
			}

			return _instance;
		}
	}

	private AudioSource _bgm = null;
	private List<AudioSource> _audioSources;

	public float MusicVolume = 1f;
	public float SfxVolume = 1f;
	public bool SoundEnabled = true;

	void Awake()
	{
		_instance = this;		
		SoundEnabled = SaveManager.Instance.GetAudioOn();

		_bgm = null;
	}

	void Start()
	{
		AudioSource[] garb = gameObject.GetComponentsInChildren<AudioSource>();
		foreach( AudioSource g in garb )
		{
			// Keeps a music source that PlayBackground may have created between Awake and Start.
			if( g != _bgm )
				DestroyImmediate( g );
		}

		_audioSources = new List<AudioSource>();

		if( _bgm == null ) _bgm = gameObject.AddComponent<AudioSource>();
		_audioSources.Add( gameObject.AddComponent<AudioSource>() );
		_audioSources.Add( gameObject.AddComponent<AudioSource>() );
		_audioSources.Add( gameObject.AddComponent<AudioSource>() );
		_audioSources.Add( gameObject.AddComponent<AudioSource>() );
		_audioSources.Add( gameObject.AddComponent<AudioSource>() );
		_audioSources.Add( gameObject.AddComponent<AudioSource>() );
	}

	public void PlayOneShot( AudioClip clip, float volume = 1f )
	{
		if( !SoundEnabled )
			return;

		// Needs Start to have run first, because the pool list is created there.
		AudioSource source = findFree();
		source.PlayOneShot( clip, volume * SfxVolume );
	}

	public void PlayBackground( AudioClip clip, float volume = 1f )
	{
		if( _bgm == null ) _bgm = gameObject.AddComponent<AudioSource>();

		// The clip is assigned even when sound is off, so ToggleSound or PauseBackground can start
		// it later.
		_bgm.clip = clip;

		if( !SoundEnabled )
			return;

		_bgm.Stop();
		_bgm.loop = true;
		_bgm.volume = volume * MusicVolume;
		_bgm.Play();
	}

	public void PauseBackground( bool pause )
	{
		if( pause ) _bgm.Pause();
		else if( SoundEnabled ) _bgm.Play();
	}

	public void ToggleSound()
	{
		SoundEnabled = !SoundEnabled;
		SaveManager.Instance.SetAudioOn( SoundEnabled );

		if( SoundEnabled )
		{
			AudioListener.volume = 1f;
			_bgm.Play();
		}
		else
		{
			AudioListener.volume = 0f;
			_bgm.Pause();
		}
	}

	/// <summary>
	/// Picks the first idle source. If all are playing, it adds a new one to the pool, which
	/// therefore only grows.
	/// </summary>
	private AudioSource findFree()
	{
		AudioSource source = null;

		foreach( AudioSource s in _audioSources )
		{
			if( s.isPlaying == false )
			{
				source = s;
				break;
			}
		}

		if( source == null )
		{
			source = gameObject.AddComponent<AudioSource>();
			_audioSources.Add( source );
		}

		return source;
	}
}
