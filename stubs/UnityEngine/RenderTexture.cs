// Stand-in for UnityEngine.RenderTexture (Unity 5 API): a camera target; as nothing is drawn, it stays blank.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }

		// The target that ReadPixels reads from (null: the screen).
		public static RenderTexture active { get; set; }
	}
}
