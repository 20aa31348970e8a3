// Stand-in for UnityEngine.AndroidJNI (Unity 5 API), a device stand-in: no Java VM runs here, attaching is logged.
namespace UnityEngine
{
	public static class AndroidJNI
	{
		public static int AttachCurrentThread()
		{
			Debug.Log("AndroidJNI.AttachCurrentThread()");
			return 0;
		}
	}
}
