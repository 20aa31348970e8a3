// Stand-in for UnityEngine.SleepTimeout (Unity 5 API): values for Screen.sleepTimeout.
namespace UnityEngine
{
	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
	}
}
