// Stand-in for UnityEngine.Input (Unity 5 API): keys, the mouse and touches, as Engine feeds them for a frame.
namespace UnityEngine
{
	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return Engine.frameKeys.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && Engine.frameMouseDown; }
		public static bool GetMouseButton(int button) { return button == 0 && (Engine.frameMouseDown || Engine.mouseHeld); }
		public static Vector3 mousePosition { get { return Engine.mousePosition; } }
		public static int touchCount { get { return GetMouseButton(0) ? 1 : 0; } }
	}
}
