// Stand-in for UnityEngine.TextAnchor (Unity 5 API): where text sits in its rectangle.
namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft = 0, UpperCenter = 1, MiddleCenter = 4
	}
}
