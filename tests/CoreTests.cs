/*
 * Checks MusicManager's switches: with the sound option off a Click one-shot plays on no source
 * and with it on one does, while the menu music fades under AdjustVolume and mutes once the music
 * option is off. Sources includes inactive sources, so a one-shot counts whatever its active
 * state.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CoreTests
{
	static AudioSource[] Sources() { return Singleton<MusicManager>.Instance.GetComponentsInChildren<AudioSource>(true); }

	[Fact]
	public void SoundOptionMutesOneShotsAndMusicFadesAndMutes()
	{
		Harness.Boot();
		Harness.Do("run 3");
		MusicManager mm = Singleton<MusicManager>.Instance;
		AudioClip click = mm.GetSound(MusicManager.SoundType.Click).audioClip;
		Singleton<GameSettings>.Instance.data.options.sound = false;
		mm.PlayOneShotSound(MusicManager.SoundType.Click);
		Assert.DoesNotContain(Sources(), a => a.clip == click && a.isPlaying);
		Singleton<GameSettings>.Instance.data.options.sound = true;
		mm.PlayOneShotSound(MusicManager.SoundType.Click);
		Assert.Contains(Sources(), a => a.clip == click && a.isPlaying);

		AudioSource music = Sources().First(a => a.clip == mm.menuMusic);
		Assert.True(music.isPlaying);
		// The test expects a fade to silence over about a second: after 0.5 s the volume lies
		// between 0.1 and 0.4, and after 1.5 s it is exactly 0.
		mm.AdjustVolume(0f, 1f);
		Harness.Do("run 0.5");
		Assert.InRange(music.volume, 0.1f, 0.4f);
		Harness.Do("run 1");
		Assert.Equal(0f, music.volume);
		Singleton<GameSettings>.Instance.data.options.music = false;
		Harness.Do("run 0.1");
		Assert.True(music.mute);
	}
}
