// Stand-in for UnityEngine.WaitForSeconds (Unity 5 API): a coroutine waits this much game time.
namespace UnityEngine
{
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
}
