// Stand-in for UnityEngine.AsyncOperation (Unity 5 API): a scene load that completes at a later frame.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal string sceneName;
		internal bool additive;
		internal int requestFrame;
		bool done;

		public bool isDone { get { return done; } }
		public float progress { get { return done ? 1f : allowSceneActivation ? 0f : 0.9f; } }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }

		internal void Complete() { done = true; }
	}
}
