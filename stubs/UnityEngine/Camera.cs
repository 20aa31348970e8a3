// Stand-in for UnityEngine.Camera (Unity 5 API): nothing is drawn. Camera.main is the first active, enabled camera
// tagged "MainCamera".
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public RenderTexture targetTexture;

		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.enabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		// Draws nothing: the target keeps its blank pixels.
		public void Render() { }
	}
}
