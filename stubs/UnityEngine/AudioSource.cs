// Stand-in for UnityEngine.AudioSource (Unity 5 API): nothing is heard; the settings are kept and isPlaying follows
// game time: a non-looping clip plays for its length, a looping one until Stop.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop, mute, playOnAwake = true;
		public float volume = 1f, pitch = 1f;

		bool playing, paused;
		float endTime;

		public bool isPlaying
		{
			get
			{
				if (paused) return false;
				float now = Time.time;
				return playing && (loop || now < endTime);
			}
		}

		public void Play()
		{
			paused = false;
			playing = clip;
			if (playing) endTime = Time.time + clip.length;
		}

		public void Pause() { paused = true; }

		void OnEnable() { if (playOnAwake && clip) Play(); }
		void OnDisable() { Stop(); }

		public void Stop() { playing = paused = false; }
	}
}
