// Stand-in for UnityEngine.AndroidJavaClass (Unity 5 API), a device stand-in: a Java class whose static calls are
// only written with Debug.Log (see AndroidJavaObject).
namespace UnityEngine
{
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, "class", null) { }
	}
}
