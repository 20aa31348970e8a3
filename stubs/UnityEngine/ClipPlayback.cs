// Part of the engine stand-in: the playing of one AnimationClip for Animation and Animator. Game time advances it
// (EngineSystems); each event is sent once when its time is reached; the playing ends after the clip's length.
// A struct, so that Instantiate's copy of a component gets its own playing state.
namespace UnityEngine
{
	internal struct ClipPlayback
	{
		internal AnimationClip clip;
		internal bool playing;
		float time;
		bool fresh;
		int generation;

		internal void Start(AnimationClip c)
		{
			clip = c;
			playing = c != null;
			time = 0f;
			fresh = true;
			generation++;
		}

		internal void Stop() { playing = false; generation++; }

		internal void Advance(float dt, GameObject target)
		{
			if (!playing || !clip) { playing = false; return; }
			int gen = generation;
			float from = time;
			time += dt;
			foreach (var e in clip.events.ToArray())
			{
				if (e.Key > time) break;
				if (e.Key > from || (fresh && e.Key >= from))
				{
					target.SendMessage(e.Value);
					if (gen != generation || !target || !target.activeInHierarchy) return;   // restarted, stopped or hidden by the event
				}
			}
			fresh = false;
			if (time >= clip.length) playing = false;
		}
	}
}
