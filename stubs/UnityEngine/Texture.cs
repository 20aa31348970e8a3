// Stand-in for UnityEngine.Texture (Unity 5 API): an image of a size; see Texture2D and RenderTexture.
namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}
}
