// Stand-in for UnityEngine.Canvas (Unity 5 API): the root of a UI; nothing is drawn.
namespace UnityEngine
{
	public class Canvas : Behaviour
	{
	}
}
