// Stand-in for UnityEngine.AnimationClip (Unity 5 API): a placeholder clip with a name, a length in seconds and
// events (time, function name) that reach the playing object through SendMessage. It moves nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		internal readonly List<KeyValuePair<float, string>> events = new List<KeyValuePair<float, string>>();

		public AnimationClip(string name, float length) { this.name = name; this.length = length; }

		public float length { get; private set; }

		public void AddEvent(float time, string functionName)
		{
			int i = events.Count;
			while (i > 0 && events[i - 1].Key > time) i--;   // kept in time order
			events.Insert(i, new KeyValuePair<float, string>(time, functionName));
		}
	}
}
