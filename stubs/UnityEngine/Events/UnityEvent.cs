// Stand-in for UnityEngine.Events.UnityEvent (Unity 5 API), kept small: listeners added in code, run in order by Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void Invoke() { foreach (UnityAction l in listeners.ToArray()) l(); }
	}
}
