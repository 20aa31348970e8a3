// Stand-in for UnityEngine.Animator (Unity 5 API): no state machine runs and no parameter is kept; a trigger that the
// host named with AddClip (stand-in extra) plays that placeholder clip, whose events reach the object through SendMessage.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
		internal ClipPlayback playback;

		// Stand-in extra: SetTrigger(trigger) plays the clip (as the transition to its state would).
		public void AddClip(AnimationClip clip, string trigger) { clips[trigger] = clip; }

		public void SetBool(string name, bool value) { }

		public void SetTrigger(string name)
		{
			AnimationClip c;
			// consumed by its transition; a state has no transition to itself, so its playing clip goes on
			if (clips.TryGetValue(name, out c) && (!playback.playing || playback.clip != c)) playback.Start(c);
		}

		// As Unity's Animator, a disabled one leaves its state.
		void OnDisable() { playback.Stop(); }
	}
}
