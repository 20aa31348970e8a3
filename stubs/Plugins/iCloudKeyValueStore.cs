// Stands in for iCloud's key-value store (the game's iCloudSave keeps its cloud copy there). A small file-backed
// store instead: icloud.json under Application.persistentDataPath, read on each get and written on each set.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public static class iCloudKeyValueStore
{
	public static void SetString(string key, string value)
	{
		Dictionary<string, string> store = Load();
		store[key] = value;
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(FilePath, JsonSerializer.Serialize(store));
	}

	// null when the key was never set.
	public static string GetString(string key)
	{
		string value;
		return Load().TryGetValue(key, out value) ? value : null;
	}

	static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "icloud.json"); }
	}

	static Dictionary<string, string> Load()
	{
		if (!File.Exists(FilePath))
			return new Dictionary<string, string>();
		return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>();
	}
}
