// Stand-in for UnityEngine.GameObject (Unity 5 API): a named, tagged object holding components in a hierarchy;
// SetActive drives the life cycle, Find/FindWithTag search the active scene objects, SendMessage reaches every component.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeField = true, keepOnLoad, assetRoot;
		string tagField = "Untagged";

		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
		{
			Engine.deferDepth++;
			try { foreach (Type t in components) if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t); }
			finally { Engine.deferDepth--; }
			Engine.Refresh(this);
		}

		internal GameObject(string name, bool rectTransform)
		{
			this.name = name;
			Transform t = rectTransform ? new RectTransform() : new Transform();
			t.go = this;
			components.Add(t);
			Engine.objects.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		/// <summary>
		/// Any int is accepted here, while Unity only allows layers 0 to 31.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted here and null becomes Untagged, while Unity rejects tags not
		/// defined in its tag manager, so CompareTag and the tag searches just find no match here.
		/// </summary>
		public string tag { get { return tagField; } set { tagField = value ?? "Untagged"; } }
		public bool CompareTag(string t) { return tagField == t; }

		public bool activeSelf { get { return activeField; } }
		public bool activeInHierarchy
		{
			get { for (Transform t = transform; t != null; t = t.parentT) if (!t.go.activeField) return false; return true; }
		}
		internal bool isAsset { get { return transform.root.go.assetRoot; } }

		public void SetActive(bool value)
		{
			if (activeField == value || destroyed) return;
			activeField = value;
			Engine.Refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour) Cloner.FillSerialized(c, 0);
			Engine.WakeComponent(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>()
		{
			foreach (Component c in components) if (!c.destroyed && c is T t) return t;
			return default(T);
		}
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			foreach (GameObject g in Engine.Hierarchy(this))
				if (includeInactive || g.activeInHierarchy)
					foreach (Component c in g.components) if (!c.destroyed && c is T t) list.Add(t);
			return list.ToArray();
		}
		public T GetComponentInParent<T>()
		{
			for (Transform p = transform; p != null; p = p.parentT)
				if (p.go.activeInHierarchy) { T c = p.go.GetComponent<T>(); if (c != null) return c; }
			return default(T);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (destroyed || !activeInHierarchy) return;
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				if (c.destroyed) continue;
				Type type = c.GetType();
				MethodInfo m = value != null ? Engine.FindMethod(type, methodName, 1, value.GetType(), true) : null;
				m = m ?? Engine.FindMethod(type, methodName, 0, null, true);
				if (m == null && value == null) m = Engine.FindMethod(type, methodName, 1, null, true);
				if (m == null) continue;
				received = true;
				Engine.Invoke(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			string[] path = name.Split('/');
			bool rooted = name.StartsWith("/");
			foreach (GameObject go in Engine.objects)
			{
				if (go.destroyed || go.isAsset || !go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
				Transform t = go.transform;
				int i = path.Length - 2;
				for (; i >= 0 && path[i] != ""; i--) { t = t.parentT; if (t == null || t.name != path[i]) break; }
				if (i >= 0 && path[i] != "") continue;
				if (rooted && t.parentT != null) continue;
				return go;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.objects.FindAll(go => !go.destroyed && go.tagField == tag && !go.isAsset && go.activeInHierarchy).ToArray();
		}
	}
}
