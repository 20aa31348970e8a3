// Stand-in for UnityEngine.Animation (Unity 5 API, legacy animation): plays placeholder clips in game time;
// isPlaying while a clip runs, its events reach the object through SendMessage.
namespace UnityEngine
{
	public class Animation : Behaviour
	{
		public AnimationClip clip;
		internal ClipPlayback playback;

		public bool isPlaying { get { return playback.playing; } }

		// The first clip added becomes the default one, as the editor makes it.
		public void AddClip(AnimationClip clip, string newName)
		{
			if (!this.clip) this.clip = clip;
		}

		public bool Play() { return Begin(clip); }

		bool Begin(AnimationClip c)
		{
			if (!c) return false;
			playback.Start(c);
			return true;
		}

		public void Stop() { playback.Stop(); }
	}
}
