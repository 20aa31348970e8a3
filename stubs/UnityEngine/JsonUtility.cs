// Stand-in for UnityEngine.JsonUtility (Unity 5 API): JSON onto the serialized fields (public or [SerializeField])
// of an object: numbers, bools, strings, enums (numbers or names), nested [Serializable] classes and structs, arrays, lists.
// References to Unity Objects are left alone when reading.
using System;
using System.Collections;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type)
		{
			object o = Cloner.New(type);
			FromJsonOverwrite(json, o);
			return o;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			using (JsonDocument doc = JsonDocument.Parse(json)) Overwrite(doc.RootElement, objectToOverwrite);
		}

		static void Overwrite(JsonElement e, object target)
		{
			// A root that is not a JSON object leaves the target unchanged here, while Unity
			// throws an ArgumentException for it.
			if (e.ValueKind != JsonValueKind.Object) return;
			foreach (FieldInfo f in Cloner.SerializedFields(target.GetType()))
			{
				if (!Cloner.IsSerializableType(f.FieldType) || !e.TryGetProperty(f.Name, out JsonElement v)) continue;
				if (Read(v, f.FieldType, f.GetValue(target), out object value)) f.SetValue(target, value);
			}
		}

		static bool Read(JsonElement v, Type t, object existing, out object value)
		{
			value = null;
			JsonValueKind k = v.ValueKind;
			if (typeof(Object).IsAssignableFrom(t)) return false;
			if (t == typeof(string)) { value = k == JsonValueKind.String ? v.GetString() : k == JsonValueKind.Null ? "" : v.GetRawText(); return true; }
			if (t.IsEnum)
			{
				if (k == JsonValueKind.String) { if (!Enum.IsDefined(t, v.GetString())) return false; value = Enum.Parse(t, v.GetString()); }
				else if (k == JsonValueKind.Number) value = Enum.ToObject(t, v.GetInt64());
				return value != null;
			}
			if (t == typeof(bool))
			{
				if (k == JsonValueKind.True || k == JsonValueKind.False) value = k == JsonValueKind.True;
				else if (k == JsonValueKind.Number) value = v.GetDouble() != 0;
				return value != null;
			}
			if (t.IsPrimitive)
			{
				if (k != JsonValueKind.Number) return false;
				if (t == typeof(float) || t == typeof(double)) value = Convert.ChangeType(v.GetDouble(), t);
				else value = Convert.ChangeType(v.TryGetInt64(out long l) ? l : (long)Math.Truncate(v.GetDouble()), t);
				return true;
			}
			if (t.IsArray || Cloner.IsList(t))
			{
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				if (k != JsonValueKind.Array || typeof(Object).IsAssignableFrom(et)) return false;
				Array a = Array.CreateInstance(et, v.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in v.EnumerateArray()) { if (Read(item, et, null, out object x)) a.SetValue(x, i); i++; }
				if (t.IsArray) value = a;
				else { var list = (IList)Activator.CreateInstance(t); foreach (object x in a) list.Add(x); value = list; }
				return true;
			}
			if (k != JsonValueKind.Object) return false;
			value = existing ?? Cloner.New(t);
			Overwrite(v, value);
			return true;
		}
	}
}
