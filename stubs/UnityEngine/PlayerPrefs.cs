// Stand-in for UnityEngine.PlayerPrefs (Unity 5 API): int/string values kept in memory and written to one file,
// playerprefs.json under Application.persistentDataPath, on Save() (and when the application quits).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Only ints and strings are kept: Unity's GetFloat, SetFloat, HasKey, DeleteKey and DeleteAll
	/// are absent here.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		internal static void ClearCache() { values = null; loadedFrom = null; }

		static Dictionary<string, object> Values
		{
			get
			{
				// A change of Application.persistentDataPath drops unsaved values and reloads from
				// the new path's file, while Unity keeps its prefs apart from that path.
				if (values != null && loadedFrom == FilePath) return values;
				values = new Dictionary<string, object>();
				loadedFrom = FilePath;
				if (!File.Exists(loadedFrom)) return values;
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(loadedFrom)))
					foreach (JsonProperty section in doc.RootElement.EnumerateObject())
						foreach (JsonProperty p in section.Value.EnumerateObject())
							values[p.Name] = section.Name == "int" ? p.Value.GetInt32() : (object)p.Value.GetString();
				return values;
			}
		}

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }

		public static void Save()
		{
			Dictionary<string, object> all = Values;
			Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
			using (var stream = new MemoryStream())
			{
				using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
				{
					w.WriteStartObject();
					foreach (string section in new[] { "int", "string" })
					{
						w.WriteStartObject(section);
						foreach (KeyValuePair<string, object> kv in all)
						{
							if (section == "int" && kv.Value is int i) w.WriteNumber(kv.Key, i);
							else if (section == "string" && kv.Value is string s) w.WriteString(kv.Key, s);
						}
						w.WriteEndObject();
					}
					w.WriteEndObject();
				}
				File.WriteAllBytes(loadedFrom, stream.ToArray());
			}
		}
	}
}
