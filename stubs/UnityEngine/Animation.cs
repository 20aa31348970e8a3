// Stand-in for UnityEngine.Animation (Unity 5 API, legacy animation): plays placeholder clips in game time;
// isPlaying while a clip runs, its events reach the object through SendMessage.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		public AnimationClip clip;
		readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
		internal ClipPlayback playback;

		public bool isPlaying { get { return playback.playing; } }

		// The first clip added becomes the default one, as the editor makes it.
		public void AddClip(AnimationClip clip, string newName)
		{
			clips[newName] = clip;
			if (!this.clip) this.clip = clip;
		}

		public AnimationClip GetClip(string name)
		{
			AnimationClip c;
			return clips.TryGetValue(name, out c) ? c : clip && clip.name == name ? clip : null;
		}

		public bool Play() { return Begin(clip); }
		public bool Play(string animation) { return Begin(GetClip(animation)); }

		bool Begin(AnimationClip c)
		{
			if (!c) return false;
			playback.Start(c);
			return true;
		}

		public void Stop() { playback.Stop(); }
	}
}
