// Stand-in for UnityEngine.WaitForEndOfFrame (Unity 5 API): a coroutine resumes at the end of the frame.
namespace UnityEngine
{
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}
}
