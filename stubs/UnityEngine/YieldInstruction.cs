// Stand-in for UnityEngine.YieldInstruction (Unity 5 API): base of what a coroutine may yield to wait.
namespace UnityEngine
{
	public class YieldInstruction
	{
	}
}
