// Stand-in for UnityEngine.SendMessageOptions (Unity 5 API): whether SendMessage logs an error when no method receives it.
namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
