// Stand-in for UnityEngine.Space (Unity 5 API): world or local axes for Transform.Rotate/Translate.
namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }
}
