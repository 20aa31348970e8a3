// Stand-in for UnityEngine.ParticleSystem (Unity 5 API, legacy properties): no particle is simulated or drawn. The
// settings are kept; Play, Pause, Stop and Emit change nothing here.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public float startSize = 1f;
		public Color startColor = Color.white;

		public void Play() { }
		public void Pause() { }
		public void Stop() { }
		public void Emit(int count) { }
	}
}
