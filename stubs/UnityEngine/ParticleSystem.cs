// Stand-in for UnityEngine.ParticleSystem (Unity 5 API, legacy properties): no particle is simulated or drawn. The
// settings are kept, Play/Pause/Stop set the state (playOnAwake plays it when enabled); Emit emits nothing.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool enableEmission = true, playOnAwake = true;
		public float startSize = 1f;
		public Color startColor = Color.white;
		bool playing, paused;

		void OnEnable() { if (playOnAwake) Play(); }

		public void Play() { playing = true; paused = false; }
		public void Pause() { if (playing) paused = true; }
		public void Stop() { playing = paused = false; }
		public void Emit(int count) { }
	}
}
