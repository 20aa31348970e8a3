using UnityEngine;

/// <summary>
/// None while the Loader scene is up or a scene is loading, so nothing reaches for a menu or game UI
/// that is not there.
/// </summary>
public enum SceneType
{
	None,
	Menu,
	Game,
}

/// <summary>
/// Moves between the menu and the game. Lives in the Loader scene and keeps that scene's objects
/// (the managers) alive across loads.
/// </summary>
public class UiLoader : Singleton<UiLoader>
{
	public SceneType sceneLoaded;
	public UiManagerMenu.Screens loadUiScreen;
	/// <summary>
	/// Car the store opens on, -1 when none.
	/// </summary>
	public int loadScreenWithCar = -1;
	public GUIGame guiGame;

	void Awake()
	{
		foreach (GameObject go in FindObjectsOfType<GameObject>()) {
			if (go.transform.parent == null)
				DontDestroyOnLoad(go);
		}
	}

	/// <summary>
	/// The Menu scene opens loadUiScreen once it is loaded.
	/// </summary>
	public void LoadMenu(UiManagerMenu.Screens screen)
	{
		loadUiScreen = screen;
		sceneLoaded = SceneType.None;
		Application.LoadLevelAsync("Menu");
	}

	/// <summary>
	/// Loads the selected level and GameGUI. The tutorial's first ride is started here.
	/// </summary>
	public void LoadLevel()
	{
		if (Singleton<Tutorial>.Instance.State == TutorialState.NotStarted)
			Singleton<Tutorial>.Instance.State = TutorialState.FirstTime;

		sceneLoaded = SceneType.None;
		Singleton<GameSettings>.Instance.LoadLevel();
	}

	public void MenuLoaded()
	{
		sceneLoaded = SceneType.Menu;
		Singleton<InAppSales>.Instance.CheckInApp1SalePopUp();
	}

	public void GameLoaded()
	{
		sceneLoaded = SceneType.Game;
		guiGame = FindObjectOfType<GUIGame>();
	}
}
