// Stand-in for UnityEngine.Material (Unity 5 API): no shader runs; the colour, keywords and float properties are kept.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
		HashSet<string> keywords = new HashSet<string>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		internal Renderer owner;   // the renderer whose own copy this is (Renderer.material)

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			keywords = new HashSet<string>(source.keywords);
			floats = new Dictionary<string, float>(source.floats);
		}
		internal Material(string name) { this.name = name; }

		public void EnableKeyword(string keyword) { keywords.Add(keyword); }

		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public float GetFloat(string propertyName) { float v; return floats.TryGetValue(propertyName, out v) ? v : 0f; }
	}
}
