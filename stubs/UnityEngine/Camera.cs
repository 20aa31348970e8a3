// Stand-in for UnityEngine.Camera (Unity 5 API): nothing is drawn. Camera.main is the first active, enabled camera
// tagged "MainCamera"; screen and world points convert with the camera's projection (no clipping planes).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f, fieldOfView = 60f;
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

		public int pixelWidth { get { return targetTexture ? targetTexture.width : Screen.width; } }
		public int pixelHeight { get { return targetTexture ? targetTexture.height : Screen.height; } }

		// World units per pixel at the given distance in front of the camera.
		float UnitsPerPixel(float depth)
		{
			float halfHeight = orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return 2f * halfHeight / Mathf.Max(1, pixelHeight);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Transform t = transform;
			float u = UnitsPerPixel(p.z);
			return t.position + t.right * ((p.x - pixelWidth * 0.5f) * u) + t.up * ((p.y - pixelHeight * 0.5f) * u) + t.forward * p.z;
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Transform t = transform;
			Vector3 d = p - t.position;
			float z = Vector3.Dot(d, t.forward);
			float u = UnitsPerPixel(z);
			if (u == 0f) u = 1f;
			return new Vector3(Vector3.Dot(d, t.right) / u + pixelWidth * 0.5f, Vector3.Dot(d, t.up) / u + pixelHeight * 0.5f, z);
		}
	}
}
