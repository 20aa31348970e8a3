// Stand-in for UnityEngine.Time (Unity 5 API): game time advanced by Engine, one frame at a time.
namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get { return Engine.deltaTime; } }
		public static float time { get { return (float)Engine.time; } }
		public static float realtimeSinceStartup { get { return (float)Engine.time; } }
	}
}
