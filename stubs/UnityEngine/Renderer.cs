// Stand-in for UnityEngine.Renderer (Unity 5 API): draws nothing; holds its materials. As in Unity, reading `material`
// gives this renderer its own copy of the shared material the first time.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] shared = new Material[0];

		public Material sharedMaterial { get { return shared.Length > 0 ? shared[0] : null; } }

		public Material material { get { if (shared.Length == 0) shared = new Material[1]; return Own(0); } }

		Material Own(int i)
		{
			Material m = shared[i];
			if (!m || m.owner != this)
			{
				m = m ? new Material(m) { name = m.name + " (Instance)" } : new Material("Default-Material (Instance)");
				m.owner = this;
				shared[i] = m;
			}
			return m;
		}
	}
}
