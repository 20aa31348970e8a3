// Stand-in for UnityEngine.AudioSource (Unity 5 API): nothing is heard; the settings are kept and isPlaying follows
// game time: a non-looping clip (or one-shot) plays for its length, a looping one until Stop.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop, mute, playOnAwake = true;
		public float volume = 1f, pitch = 1f;

		bool playing, paused;
		float endTime, oneShotEnd, pausedLeft, pausedOneShotLeft;

		public bool isPlaying
		{
			get
			{
				if (paused) return false;
				float now = Time.time;
				return (playing && (loop || now < endTime)) || now < oneShotEnd;
			}
		}

		public void Play()
		{
			paused = false;
			playing = clip;
			if (playing) endTime = Time.time + clip.length;
		}

		public void Pause()
		{
			if (paused) return;
			paused = true;
			pausedLeft = endTime - Time.time;
			pausedOneShotLeft = oneShotEnd - Time.time;
		}

		public void UnPause()
		{
			if (!paused) return;
			paused = false;
			endTime = Time.time + pausedLeft;
			oneShotEnd = Time.time + pausedOneShotLeft;
		}

		void OnEnable() { if (playOnAwake && clip) Play(); }
		void OnDisable() { Stop(); }

		public void Stop() { playing = paused = false; oneShotEnd = 0f; }

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip) oneShotEnd = Mathf.Max(oneShotEnd, Time.time + clip.length);
		}
	}
}
