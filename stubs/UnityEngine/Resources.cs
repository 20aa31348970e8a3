// Stand-in for UnityEngine.Resources (Unity 5 API): loads assets the host registered with Engine.RegisterResource.
using System;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (!Engine.resources.TryGetValue(path, out Object asset) || asset == null) return null;
			if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
			return null;
		}
	}
}
