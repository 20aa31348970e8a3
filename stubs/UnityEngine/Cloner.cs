// Part of the engine stand-in: what Unity's serializer does for scripts — which fields are serialized,
// filling a new component's null fields, and Instantiate's deep copy that remaps references inside the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly object Skip = new object();
		static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>(), copied = new Dictionary<Type, FieldInfo[]>();
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static bool IsCore(Type t)
		{
			return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
				|| t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject) || t == typeof(ValueType);
		}

		static bool IsEngine(Type t) { return t.Assembly == typeof(Object).Assembly; }

		// Public or [SerializeField] instance fields, inherited ones too (not static, const, readonly or [NonSerialized]).
		internal static FieldInfo[] SerializedFields(Type type)
		{
			if (serialized.TryGetValue(type, out FieldInfo[] fs)) return fs;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && !IsCore(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Declared))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || Array.Exists(f.GetCustomAttributes(false), a => a.GetType().Name == "SerializeField")))
						list.Add(f);
			return serialized[type] = list.ToArray();
		}

		// Fields an Instantiate copies: serialized ones for scripts, every field for the engine's own components.
		static FieldInfo[] CopiedFields(Type type)
		{
			if (copied.TryGetValue(type, out FieldInfo[] fs)) return fs;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && !IsCore(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Declared))
					if (IsEngine(t) ? !f.IsLiteral : Array.IndexOf(SerializedFields(type), f) >= 0) list.Add(f);
			return copied[type] = list.ToArray();
		}

		internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		internal static bool IsSerializableClass(Type t)
		{
			return !t.IsAbstract && !t.IsGenericType && !t.IsPrimitive && !t.IsEnum && t.IsDefined(typeof(SerializableAttribute), false)
				&& !typeof(Object).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
		}

		// What Unity's serializer keeps: primitives, enums, strings, Unity objects, Unity's structs, [Serializable] classes and
		// structs, and arrays and lists of those.
		internal static bool IsSerializableType(Type t)
		{
			// Nested containers, such as a list of lists or a jagged array, count as serializable
			// in this stub. Unity's serializer skips them.
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (IsList(t)) return IsSerializableType(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsValueType && IsEngine(t)) || IsSerializableClass(t);
		}

		internal static object New(Type t)
		{
			if (t.IsValueType || t.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null) return Activator.CreateInstance(t, true);
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		// Unity's serializer on a new script: null strings, arrays, lists and [Serializable] classes become "", empty, new.
		internal static void FillSerialized(object target, int depth)
		{
			if (depth > 7) return;
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				Type t = f.FieldType;
				object v = f.GetValue(target);
				if (v == null)
				{
					if (t == typeof(string)) f.SetValue(target, "");
					else if (t.IsArray && t.GetArrayRank() == 1) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
					else if (IsList(t)) f.SetValue(target, Activator.CreateInstance(t));
					else if (IsSerializableClass(t)) { object o = New(t); FillSerialized(o, depth + 1); f.SetValue(target, o); }
				}
				else if (IsSerializableClass(t))
				{
					FillSerialized(v, depth + 1);
					if (t.IsValueType) f.SetValue(target, v);
				}
			}
		}

		internal static Object Instantiate(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? ((Component)original).go;
			var map = new Dictionary<Object, Object>();
			var order = new List<Component>();
			GameObject root;
			Engine.deferDepth++;
			try
			{
				root = CloneTree(src, null, map, order);
				foreach (Component c in order)
				{
					var dst = (Component)map[c];
					CopyFields(c, dst, map, 0);
					if (c is Behaviour b) ((Behaviour)dst).enabledField = b.enabledField;
					if (dst is MonoBehaviour) FillSerialized(dst, 0);
				}
				root.name = src.name + "(Clone)";
				root.transform.localPosition = place ? position : src.transform.position;
				root.transform.localRotation = place ? rotation : src.transform.rotation;
			}
			finally { Engine.deferDepth--; }
			Engine.Refresh(root);
			return original is Component ? map[original] : root;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> order)
		{
			Transform st = src.transform;
			var go = new GameObject(src.name, st is RectTransform) { tag = src.tag, layer = src.layer };
			go.activeField = src.activeField;
			Transform t = go.transform;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			if (st is RectTransform srt) { var rt = (RectTransform)t; rt.sizeDelta = srt.sizeDelta; rt.pivot = srt.pivot; }
			if (parent != null) { t.parentT = parent; parent.children.Add(t); }
			map[src] = go; map[st] = t;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = go;
				go.components.Add(n);
				map[c] = n;
				order.Add(c);
			}
			foreach (Transform ch in st.children) CloneTree(ch.go, t, map, order);
			return go;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in CopiedFields(src.GetType()))
			{
				object v = Copy(f.GetValue(src), map, depth, IsEngine(f.DeclaringType));
				if (v != Skip) f.SetValue(dst, v);
			}
		}

		// A deep copy as Unity's serializer makes it; Skip for what it does not serialize (the clone keeps its own value).
		static object Copy(object v, Dictionary<Object, Object> map, int depth, bool engine)
		{
			if (v == null) return null;
			if (v is Object uo) return map.TryGetValue(uo, out Object m) ? m : uo;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal || depth > 10) return v;
			if (t.IsArray && t.GetArrayRank() == 1)
			{
				var a = (Array)v;
				Array r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { object e = Copy(a.GetValue(i), map, depth + 1, engine); r.SetValue(e == Skip ? a.GetValue(i) : e, i); }
				return r;
			}
			if (IsList(t))
			{
				var l = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v) { object e = Copy(item, map, depth + 1, engine); l.Add(e == Skip ? item : e); }
				return l;
			}
			if (t.IsValueType)
			{
				if (IsEngine(t) || !IsSerializableClass(t)) return v;
				object box = RuntimeHelpers.GetObjectValue(v);
				CopyFields(v, box, map, depth + 1);
				return box;
			}
			if (IsSerializableClass(t)) { object o = New(t); CopyFields(v, o, map, depth + 1); return o; }
			if (!engine) return Skip;
			foreach (ConstructorInfo k in t.GetConstructors())
			{
				ParameterInfo[] ps = k.GetParameters();
				if (ps.Length == 1 && ps[0].ParameterType.IsInterface && ps[0].ParameterType.IsAssignableFrom(t) && typeof(IEnumerable).IsAssignableFrom(t))
					return k.Invoke(new[] { v });
			}
			return Skip;
		}
	}
}
