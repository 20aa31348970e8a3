// Stand-in for UnityEngine.Coroutine (Unity 5 API): a running coroutine; yielding it waits until it ends.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal object current;          // what it last yielded
		internal int yieldFrame;          // Time.frameCount when it yielded
		internal double resumeTime;       // for WaitForSeconds
		internal bool done;
		internal readonly List<Coroutine> waiters = new List<Coroutine>();

		internal Coroutine() { }
	}
}
