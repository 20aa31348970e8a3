// Registers the scene builders under the names the scripts load: Boot, Loader, Menu, GameGUI and each level.
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene("Boot", BootScene.Build);
		Engine.RegisterScene("Loader", LoaderScene.Build);
		Engine.RegisterScene("Menu", MenuScene.Build);
		Engine.RegisterScene("GameGUI", GameGuiScene.Build);
		LevelScenes.Register();
	}
}
