// Stand-in for UnityEngine.MeshRenderer (Unity 5 API): a Renderer of a mesh; nothing is drawn.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
