// Stand-in for UnityEngine.Component (Unity 5 API): a part of a GameObject; lookups, tags and messages.
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, onEnabledCalled, started;   // life-cycle state kept by Engine
		internal System.Reflection.MethodInfo[] lifeCycle;   // this class's Awake, OnEnable, Start... (Engine)

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go?.transform; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }

		// Whether enable callbacks (OnEnable, Start, Update) apply; Behaviour overrides with its own switch.
		internal virtual bool EnabledSelf { get { return true; } }

		public bool CompareTag(string t) { return go.CompareTag(t); }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
	}
}
