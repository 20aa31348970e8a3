// Stand-in for UnityEngine.Space (Unity 5 API): the axes of Transform.Rotate (the game turns in local ones).
namespace UnityEngine
{
	public enum Space { Self = 1 }
}
