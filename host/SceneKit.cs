// Helpers the scene builders use to make what Unity's scene files would hold: named objects, UI children,
// the data files' values (applied as Unity applies serialized scene values), and blank placeholder assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;

public static class SceneKit
{
	/// <summary>The game's data files (src/Data/*.json, copied beside the build as Data/).</summary>
	public static string DataDir { get { return Path.Combine(AppContext.BaseDirectory, "Data"); } }

	static readonly Dictionary<string, JsonDocument> files = new Dictionary<string, JsonDocument>();

	/// <summary>A top-level section of a data file ("cars.json", "CarPreferences"); throws if it is missing.</summary>
	public static JsonElement Section(string file, string section)
	{
		JsonDocument doc;
		if (!files.TryGetValue(file, out doc))
			files[file] = doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(DataDir, file)));
		JsonElement e;
		if (!doc.RootElement.TryGetProperty(section, out e))
			throw new InvalidDataException(file + " has no section " + section);
		return e;
	}

	/// <summary>Applies a data file section to an object's serialized fields (JsonUtility.FromJsonOverwrite).</summary>
	public static T Apply<T>(T target, string file, string section)
	{
		JsonUtility.FromJsonOverwrite(Section(file, section).GetRawText(), target);
		return target;
	}

	/// <summary>A plain object under parent (null: a scene root).</summary>
	public static GameObject Go(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>A UI object (RectTransform) under parent; size 0 keeps the default size.</summary>
	public static GameObject Ui(string name, Transform parent, float width = 0, float height = 0)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		if (parent != null) go.transform.SetParent(parent, false);
		if (width > 0) ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
		return go;
	}

	/// <summary>A UI child carrying component T.</summary>
	public static T Ui<T>(string name, Transform parent) where T : Component
	{
		return Ui(name, parent).AddComponent<T>();
	}

	public static Text Text(string name, Transform parent, string text = "")
	{
		Text t = Ui<Text>(name, parent);
		t.text = text;
		return t;
	}

	public static Image Image(string name, Transform parent)
	{
		Image i = Ui<Image>(name, parent);
		i.sprite = BlankSprite();
		return i;
	}

	/// <summary>
	/// A button (Image + Button) with an optional caption child "Text"; its onClick sends the methods to target in
	/// order, as a scene's persistent listeners do (the host's "tap BUTTON Press" clicks it).
	/// </summary>
	public static Button Button(string name, Transform parent, string caption = null, Component target = null, params string[] methods)
	{
		Button b = Image(name, parent).gameObject.AddComponent<Button>();
		if (caption != null) Text("Text", b.transform, caption);
		foreach (string m in methods) b.onClick.AddListener(() => target.SendMessage(m));
		return b;
	}

	/// <summary>A button whose onClick sends one method with an int argument (list entries: BuyCar 3).</summary>
	public static Button Button(string name, Transform parent, string caption, Component target, string method, int arg)
	{
		Button b = Button(name, parent, caption);
		b.onClick.AddListener(() => target.SendMessage(method, arg));
		return b;
	}

	public static Toggle Toggle(string name, Transform parent, bool isOn)
	{
		Toggle t = Ui<Toggle>(name, parent);
		t.isOn = isOn;
		return t;
	}

	/// <summary>An inactive UI child (shown later by the scripts).</summary>
	public static GameObject Hidden(string name, Transform parent)
	{
		GameObject go = Ui(name, parent);
		go.SetActive(false);
		return go;
	}

	public static Sprite BlankSprite() { return new Sprite(); }

	public static AudioClip BlankClip(string name, float length) { return new AudioClip(name, length); }

	/// <summary>A placeholder animation clip; events are (time, function) pairs sent to the playing object.</summary>
	public static AnimationClip Clip(string name, float length, params object[] events)
	{
		AnimationClip c = new AnimationClip(name, length);
		for (int i = 0; i + 1 < events.Length; i += 2)
			c.AddEvent(Convert.ToSingle(events[i]), (string)events[i + 1]);
		return c;
	}

	/// <summary>An Animation playing one placeholder clip (Animation.Play()).</summary>
	public static Animation Animation(GameObject go, string clip, float length = 0.5f)
	{
		Animation a = go.AddComponent<Animation>();
		a.AddClip(Clip(clip, length), clip);
		return a;
	}

	/// <summary>
	/// The Animator of a popup: FadeIn grows it to full size, FadeOut shrinks it and ends with DeactivateGameObject,
	/// so PopupManager's queue moves on (as the game's popup animations do).
	/// </summary>
	public static Animator PopupAnimator(GameObject popup)
	{
		Animator a = popup.AddComponent<Animator>();
		popup.AddComponent<ClipCurves>();
		a.AddClip(Clip("FadeIn", 0.25f, 0.25f, "CurveScaleOne"), "FadeIn");
		a.AddClip(Clip("FadeOut", 0.25f, 0.25f, "CurveScaleZero", 0.25f, "DeactivateGameObject"), "FadeOut");
		return a;
	}

	/// <summary>
	/// A level goal entry (UiRewards.rewards / its prefab): an Animator and the children UiRewards looks up. withPanel
	/// gives the race HUD's flat layout under "Panel/" (InitAsGameReward); otherwise the menu/afterscreen layout.
	/// </summary>
	public static GameObject RewardItem(string name, Transform parent, bool withPanel)
	{
		GameObject item = Ui(name, parent);
		item.AddComponent<Animator>();
		Ui("StarOutline", item.transform);
		Image("Star", item.transform);
		Transform root = withPanel ? Ui("Panel", item.transform).transform : item.transform;
		if (withPanel)
		{
			Text("CoinValue", root);
			Text("BlueprintValue", root);
		}
		else
		{
			Transform layout = Ui("Layout", root).transform;
			Image("Coin", layout);
			Text("CoinValue", layout);
			Transform layoutBp = Ui("LayoutBlueprint", root).transform;
			Image("Blueprint", layoutBp);
			Text("Value", layoutBp);
			Ui("StarOutlineMap", root);
			Hidden("AnimatedLock", root);
			Hidden("FreeLastSaveAnimation", root);
		}
		Image("Car", root);
		Text("Description", root);
		Text("TextPercent", root);
		return item;
	}

	/// <summary>Hierarchy path of names, e.g. "MenuCanvas/Lobby/PlayText".</summary>
	public static string PathOf(Transform t)
	{
		string path = t.name;
		for (Transform p = t.parent; p != null; p = p.parent) path = p.name + "/" + path;
		return path;
	}

	/// <summary>Stands in for the animation curves of the placeholder clips: their events set the scale.</summary>
	public class ClipCurves : MonoBehaviour
	{
		void CurveScaleOne() { transform.localScale = Vector3.one; }
		void CurveScaleZero() { transform.localScale = Vector3.zero; }
	}
}
