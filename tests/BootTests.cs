/*
 * Boots a fresh save and expects the first start to go straight into the game scene, then reboots
 * the same save and expects the menu.
 */
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void FreshSaveBootsIntoFirstLevelAndSecondStartOpensMenu()
	{
		string save = Harness.Boot();
		Harness.Do("run 3");
		Assert.Equal(SceneType.Game, Singleton<UiLoader>.Instance.sceneLoaded);
		Harness.Do("quit");

		Harness.Boot(save);
		Harness.Do("run 3");
		Assert.Equal(SceneType.Menu, Singleton<UiLoader>.Instance.sceneLoaded);
	}
}
