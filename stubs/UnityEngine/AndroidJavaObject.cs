// Stand-in for UnityEngine.AndroidJavaObject (Unity 5 API), a device stand-in: no Java runs here. Every call is written
// with Debug.Log (class, method, arguments) and answers the default value; a call answering a Java object gives a
// stand-in object named after the call, so chained calls are written too.
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		readonly string className;

		public AndroidJavaObject(string className, params object[] args) : this(className, "new", args) { }

		internal AndroidJavaObject(string className, string how, object[] args)
		{
			this.className = className;
			if (how != null) Log(how, args);
		}

		public void Call(string methodName, params object[] args) { Log(methodName, args); }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Answer<ReturnType>(methodName, args); }
		public void CallStatic(string methodName, params object[] args) { Log(methodName, args); }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Answer<ReturnType>(methodName, args); }
		public FieldType GetStatic<FieldType>(string fieldName) { return Answer<FieldType>(fieldName, null); }

		T Answer<T>(string member, object[] args)
		{
			Log(member, args);
			if (typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject(className + "." + member + "()", null, null);
			return default(T);
		}

		void Log(string member, object[] args)
		{
			string list = args == null ? "" : "(" + string.Join(", ", args.Select(a => a is string ? "\"" + a + "\"" : a == null ? "null" : a.ToString())) + ")";
			Debug.Log("[Android] " + className + " " + member + list);
		}
	}
}
