// Stand-in for UnityEngine.TextureFormat (Unity 5 API): the pixel formats the game asks for, with Unity's numbers.
namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3
	}
}
