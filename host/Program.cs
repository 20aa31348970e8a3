// The start: does the engine's part for the game. It points the save at a folder, registers the scenes, loads Boot,
// runs the player loop at the game's frame rate and feeds it the typed commands of standard input, one a line.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static int Main(string[] args)
	{
		string save = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
		for (int i = 0; i + 1 < args.Length; i++)
			if (args[i] == "--data") save = args[i + 1];
		Boot(string.IsNullOrEmpty(save) ? "save" : save);

		string line = Console.IsInputRedirected ? Console.In.ReadLine() : "";
		if (line == null)
		{
			// No commands at all: a short look at the game.
			Execute("run 3");
			Execute("show");
			Execute("quit");
			return 0;
		}
		for (; line != null; line = Console.In.ReadLine())
		{
			if (line.Trim().Length == 0) continue;
			Console.WriteLine("> " + line.Trim());
			if (!Execute(line)) return 0;
		}
		// The end of the input closes the game as "quit" does.
		Execute("quit");
		return 0;
	}

	/// <summary>A fresh engine with the save in saveDir, the scenes registered and Boot loaded (as the player starts).</summary>
	public static void Boot(string saveDir)
	{
		Engine.Reset();
		Directory.CreateDirectory(saveDir);
		Engine.PersistentDataPath = Path.GetFullPath(saveDir);
		Engine.SetScreenSize(1920, 1080);
		Scenes.Register();
		Application.LoadLevel("Boot");
		Engine.Step();
	}

	/// <summary>Runs one typed command and at least one frame; false once the game has quit.</summary>
	public static bool Execute(string line)
	{
		// At most four words: the last one (tap's ARG) keeps its spaces, e.g. a JSON text.
		string[] w = line.Trim().Split((char[])null, 4, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return true;
		w[w.Length - 1] = w[w.Length - 1].Trim();
		try
		{
			switch (w[0])
			{
				case "run":
					int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
					int frames = Math.Max(1, (int)Math.Round(float.Parse(w[1], CultureInfo.InvariantCulture) * fps));
					for (int i = 0; i < frames && !Engine.QuitRequested; i++) Engine.Step();
					return Quit(false);
				case "tap":
					Tap(w[1], w[2], w.Length > 3 ? w[3] : null);
					break;
				case "key":
					Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
					break;
				case "touch":
					Engine.Tap(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
					break;
				case "steer":
					float x = w[1] == "left" ? Screen.width / 4f : Screen.width * 3f / 4f;
					Engine.HoldMouse(w[1] == "left" || w[1] == "right", new Vector3(x, Screen.height / 2f, 0f));
					break;
				case "pause":
					Engine.ApplicationPause(true);
					break;
				case "resume":
					Engine.ApplicationPause(false);
					break;
				case "show":
					Show(Console.Out);
					break;
				case "quit":
					return Quit(true);
				default:
					Console.WriteLine("error: unknown command " + w[0] + " (run, tap, key, touch, steer, pause, resume, show, quit)");
					return true;
			}
		}
		catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
		{
			Console.WriteLine("error: bad command: " + line.Trim());
			return true;
		}
		Engine.Step();
		return Quit(false);
	}

	// Application.Quit (or the quit command) ends the game: OnApplicationQuit to every script, then the loop stops.
	static bool Quit(bool now)
	{
		if (!now && !Engine.QuitRequested) return true;
		Engine.ApplicationQuit();
		Console.WriteLine("quit");
		return false;
	}

	// A button press: the message goes to the named active object ("Press" on a Button clicks it), unless its canvas takes no input at the moment
	// (GraphicRaycaster off, or a CanvasGroup that is not interactable), as Unity's event system would ignore it.
	static void Tap(string name, string method, string arg)
	{
		GameObject go = GameObject.Find(name);
		if (go == null)
		{
			Console.WriteLine("error: no active object " + name);
			return;
		}
		// An open popup's dim background covers the other canvases: a tap outside the popup lands on it.
		GameObject cover = GameObject.Find("PopupBackground");
		if (cover != null && go.GetComponentInParent<PopupManager>() == null)
		{
			Console.WriteLine("covered: the tap lands on PopupBackground");
			go = cover;
			method = "Press";
		}
		GraphicRaycaster raycaster = go.GetComponentInParent<GraphicRaycaster>();
		if (raycaster != null && !raycaster.enabled)
		{
			Console.WriteLine("blocked: " + raycaster.name + " takes no input now");
			return;
		}
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			CanvasGroup g = t.GetComponent<CanvasGroup>();
			if (g != null && (!g.interactable || !g.blocksRaycasts))
			{
				Console.WriteLine("blocked: " + t.name + " takes no input now");
				return;
			}
		}
		Button button = go.GetComponent<Button>();
		int n;
		if (method == "Press" && button != null) button.Press();   // a click: the button's onClick listeners
		else if (arg == null) go.SendMessage(method);
		else if (int.TryParse(arg, NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) go.SendMessage(method, n);
		else go.SendMessage(method, arg);
	}

	/// <summary>
	/// The screen: every active, enabled, non-empty Text as "path: text", except those faded out by a CanvasGroup or on a
	/// main bar that is slid away (UiMainBar.Visibility false).
	/// </summary>
	public static void Show(TextWriter o)
	{
		o.WriteLine("--- screen: " + Application.loadedLevelName + ", " + Time.time.ToString("0.0", CultureInfo.InvariantCulture) + " s ---");
		foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
		{
			if (!text.enabled || text.text.Length == 0 || Faded(text.transform)) continue;
			o.WriteLine(SceneKit.PathOf(text.transform) + ": " + text.text.Replace("\n", "\\n"));
		}
	}

	static bool Faded(Transform t)
	{
		for (; t != null; t = t.parent)
		{
			CanvasGroup g = t.GetComponent<CanvasGroup>();
			if (g != null && g.alpha <= 0f) return true;
			UiMainBar bar = t.GetComponent<UiMainBar>();
			if (bar != null && !bar.Visibility) return true;   // its animator slides it off the screen
		}
		return false;
	}
}
