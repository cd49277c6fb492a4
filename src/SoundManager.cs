/*
 * Plays music and sound effects from one object that survives scene loads. Start launches two
 * endless coroutines, and each reads its setting from PlayerDataManager once; after that only the
 * public playMusic and playEffects fields decide. Each frame MonitorMusic picks the in-game or
 * menu track from the GameManager state, and the play methods check playEffects before playing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{

	public static SoundManager instance = null;

	// Music playback // sfx playback

	public AudioSource _IngameMusicSource;
	public AudioSource _MenuMusicSource;
	public AudioSource _TransformToGroundEffect;
	public AudioSource _ExplosionEffect;
	public AudioSource _TransformRubicEffect;
	public AudioSource _DiamondEffect;


	public bool playMusic;
	public bool playEffects;

    void Awake()
    {
        // Singleton pattern
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        // Dont destroy object on new scene loading
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        StartCoroutine(MonitorMusic());
        StartCoroutine(MonitorEffects());
    }

	public IEnumerator MonitorMusic()
	{
		playMusic = PlayerDataManager.instance.GetMusicOn();
		while (true)
		{
			if (playMusic)
			{
				// A track is started only when it is not already playing, so nothing restarts each
				// frame; in states other than Play, Menu or GameOver nothing changes.
				if (GameManager.instance.GetState().Equals(State.Play) && !_IngameMusicSource.isPlaying)
				{
					_IngameMusicSource.Play();
					_MenuMusicSource.Stop();
				}
				if (GameManager.instance.GetState().Equals(State.Menu) || GameManager.instance.GetState().Equals(State.GameOver))
				{
					if (!_MenuMusicSource.isPlaying)
					{
						_MenuMusicSource.Play();
						_IngameMusicSource.Stop();
					}
				}
			}
			else
			{
				if (_IngameMusicSource.isPlaying)
				{
					_IngameMusicSource.Stop();
				}
				if (_MenuMusicSource.isPlaying)
				{
					_MenuMusicSource.Stop();
				}
			}
			yield return new WaitForEndOfFrame();
		}
	}
	public IEnumerator MonitorEffects()
	{
		playEffects = PlayerDataManager.instance.GetEffectsOn();
		// Loops without doing anything; to change effects later, set playEffects directly.
		while (true)
		{
			yield return new WaitForEndOfFrame();
		}
	}

    // Player hit ground
	public void playGroundEffect()
	{
		if (playEffects)
		{
			_TransformToGroundEffect.Play();
		}
	}

    // Explode effect
    // E.g. little close flying effect when close to explosion from hitting rubic cube.
	public void playExplosionEffect(float volume)
	{
		if (playEffects)
		{
			// The volume stays set on the source, so later plays keep the last value passed.
			_ExplosionEffect.volume = volume;
			_ExplosionEffect.Play();
		}
	}

    // Rubic song
	public void playRubicEffect()
	{
		if (playEffects)
		{
			_TransformRubicEffect.Play();
		}
	}

    // Getting diamonds
	public void playDiamondEffect()
	{
		if (playEffects)
		{
			_DiamondEffect.Play();
		}
	}
}
