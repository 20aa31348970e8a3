// Stand-in for UnityEngine.Application (Unity 5 API): data path, platform, frame rate, legacy level loading, URL and quit.
namespace UnityEngine
{
	public static class Application
	{
		public static string persistentDataPath { get { return Engine.PersistentDataPath; } }
		/// <summary>
		/// Always LinuxPlayer in this stub.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static int targetFrameRate { get { return Engine.targetFrameRate; } set { Engine.targetFrameRate = value; } }
		public static NetworkReachability internetReachability { get { return Engine.InternetReachability; } }
		public static string loadedLevelName { get { return Engine.loadedLevelName; } }

		public static void LoadLevel(string name) { Engine.RequestLoad(name, false, false); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLoad(name, false, true); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Engine.RequestLoad(name, true, true); }

		/// <summary>
		/// Only logs the address in this stub, whereas Unity opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void Quit() { Engine.QuitRequested = true; }
	}
}
