// The Boot scene: the AndroidPlugin object, whose Start loads the Loader scene additively.
using UnityEngine;

public static class BootScene
{
	public static void Build()
	{
		SceneKit.Go("AndroidPlugin").AddComponent<AndroidPlugin>();
	}
}
