// Stand-in for UnityEngine.Screen (Unity 5 API): the size the host gives, full screen and sleep settings.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get { return Engine.screenWidth; } }
		public static int height { get { return Engine.screenHeight; } }
		public static bool fullScreen { private get; set; }
		public static int sleepTimeout { private get; set; }
	}
}
