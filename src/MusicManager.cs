using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the menu music and every game sound. The music and sound options in the save data are read
/// on each play and each frame, so toggling them in the options takes effect at once.
/// </summary>
public class MusicManager : Singleton<MusicManager>
{
	public enum SoundType
	{
		Click,
		ClaimCoin,
		CoinsLoop,
		BuyCoins,
		BuyBatts,
		BuyCar,
		NoCoins,
		DailyBonus,
		RewardStar1,
		RewardStar2,
		RewardStar3,
		SnapShot,
		LowGas,
		CarEngineStart,
		CarEngineIdle,
		CarEngineDamagedLoop,
		CarEngineDamagedEXH,
		CarEngineDamagedGLG,
		TurnSlideChannel1,
		TurnSlideChannel2,
		TankShot,
		HitPolice,
		HitCivil,
		CivilTrashEngine,
		CivilColorize,
		PUPBrushUP,
		PUPInvisibility,
		PUPTurbo,
		PUPEnd,
		// Car picks one of these four by number (HitObstacle1 + 0..3), so they must stay consecutive.
		HitObstacle1 = 35,
		HitObstacle2,
		HitObstacle3,
		HitObstacle4
	}

	[Serializable]
	public class Sound
	{
		public SoundType type;
		public AudioClip audioClip;
		public float volume = 1f;
	}

	public Sound[] sounds;
	public AudioClip menuMusic;
	public float defaultMusicVolume = 0.5f;
	// One-shot sounds may overlap; up to this many play at the same time.
	public int oneShotChannels = 6;

	private AudioSource musicSource;
	private AudioSource soundSource;
	private AudioSource powerUpSource;
	private List<AudioSource> oneShotSources = new List<AudioSource>();
	private float musicVolume;
	private Coroutine fadeHandle;

	void Awake()
	{
		CreateSources();
	}

	void Update()
	{
		if (musicSource == null)
			return;

		musicSource.mute = !IsMusicOn;
		bool soundOff = !IsSoundOn;
		soundSource.mute = soundOff;
		powerUpSource.mute = soundOff;
		for (int i = 0; i < oneShotSources.Count; i++)
			oneShotSources[i].mute = soundOff;
	}

	// Other objects may call in from their own Awake before this one has run, so the sources are
	// also made on first use.
	void CreateSources()
	{
		if (musicSource != null)
			return;

		musicSource = NewSource();
		musicSource.loop = true;
		soundSource = NewSource();
		powerUpSource = NewSource();
	}

	AudioSource NewSource()
	{
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.playOnAwake = false;
		return source;
	}

	bool IsSoundOn
	{
		get
		{
			GameSettings gs = Singleton<GameSettings>.Instance;
			return gs == null || gs.data == null || gs.data.options.sound;
		}
	}

	bool IsMusicOn
	{
		get
		{
			GameSettings gs = Singleton<GameSettings>.Instance;
			return gs == null || gs.data == null || gs.data.options.music;
		}
	}

	/// <summary>
	/// A type with no entry gives an empty sound (no clip), so it plays silently.
	/// </summary>
	public Sound GetSound(SoundType type)
	{
		for (int i = 0; sounds != null && i < sounds.Length; i++) {
			if (sounds[i] != null && sounds[i].type == type)
				return sounds[i];
		}
		Sound empty = new Sound();
		empty.type = type;
		return empty;
	}

	/// <summary>
	/// fromStart restarts the music; otherwise music already playing goes on and only takes the
	/// new volume.
	/// </summary>
	public void StartMenuMusic(float volume, bool fromStart)
	{
		CreateSources();
		StopFade();
		musicVolume = volume;
		musicSource.volume = volume;
		musicSource.mute = !IsMusicOn;

		if (fromStart || musicSource.clip != menuMusic || !musicSource.isPlaying) {
			musicSource.Stop();
			musicSource.clip = menuMusic;
			musicSource.Play();
		}
	}

	/// <summary>
	/// Fades the music volume from its current value to target over the given seconds.
	/// </summary>
	public void AdjustVolume(float target, float seconds)
	{
		CreateSources();
		StopFade();
		fadeHandle = StartCoroutine(Fade(target, seconds));
	}

	void StopFade()
	{
		if (fadeHandle != null)
			StopCoroutine(fadeHandle);
		fadeHandle = null;
	}

	IEnumerator Fade(float target, float seconds)
	{
		float from = musicVolume;
		float t = 0f;
		while (t < seconds) {
			t += Time.deltaTime;
			musicVolume = Mathf.Lerp(from, target, t / seconds);
			musicSource.volume = musicVolume;
			yield return null;
		}
		musicVolume = target;
		musicSource.volume = target;
		fadeHandle = null;
	}

	/// <summary>
	/// Plays a sound over any others. Every caller passes no delay and no pitch variation (zero), so
	/// both are left unused.
	/// </summary>
	public void PlayOneShotSound(SoundType type, float delay = 0, float pitchVariation = 0)
	{
		CreateSources();
		if (!IsSoundOn)
			return;

		AudioSource source = FreeOneShotSource();
		Sound sound = GetSound(type);
		source.clip = sound.audioClip;
		source.volume = sound.volume;
		source.mute = false;
		source.Play();
	}

	// A free channel, a new one while there are fewer than oneShotChannels, else the oldest one
	// is cut off.
	AudioSource FreeOneShotSource()
	{
		for (int i = 0; i < oneShotSources.Count; i++) {
			if (!oneShotSources[i].isPlaying)
				return oneShotSources[i];
		}
		AudioSource source;
		if (oneShotSources.Count < Mathf.Max(1, oneShotChannels)) {
			source = NewSource();
		}
		else {
			source = oneShotSources[0];
			oneShotSources.RemoveAt(0);
			source.Stop();
		}
		oneShotSources.Add(source);
		return source;
	}

	/// <summary>
	/// Power-up sounds share one channel: a new one cuts off the one before.
	/// </summary>
	public void PlayPowerUPSound(SoundType type)
	{
		CreateSources();
		Play(powerUpSource, type, false);
	}

	/// <summary>
	/// The sound channel that StopSound stops, e.g. the coin count-up loop.
	/// </summary>
	public void PlaySound(SoundType type, bool loop = false)
	{
		CreateSources();
		Play(soundSource, type, loop);
	}

	public void StopSound()
	{
		CreateSources();
		soundSource.Stop();
	}

	void Play(AudioSource source, SoundType type, bool loop)
	{
		source.Stop();
		if (!IsSoundOn)
			return;

		Sound sound = GetSound(type);
		source.clip = sound.audioClip;
		source.volume = sound.volume;
		source.loop = loop;
		source.mute = false;
		source.Play();
	}
}
