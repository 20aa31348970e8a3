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
		public bool allowSceneActivation { get; set; } = true;

		internal void Complete() { done = true; }
	}
}
