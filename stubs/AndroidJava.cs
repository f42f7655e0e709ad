// Stand-in for the engine's Java bridge (not Android): logs every call with its arguments, runs a
// runnable it is handed, and answers a call for an object with a new bridge object.
using System.Linq;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject
	{
		readonly string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			Engine.Log("java: new " + className + Arguments(args));
		}

		static string Arguments(object[] args) => "(" + string.Join(", ", args.Select(a => a is string s ? "\"" + s + "\"" : a?.ToString())) + ")";

		T Answer<T>(string call, object[] args)
		{
			Engine.Log("java: " + className + "." + call + Arguments(args));
			foreach (var runnable in args.OfType<AndroidJavaRunnable>()) runnable();
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + call) : default;
		}

		public void Call(string methodName, params object[] args) => Answer<object>(methodName, args);

		public T Call<T>(string methodName, params object[] args) => Answer<T>(methodName, args);

		public T CallStatic<T>(string methodName, params object[] args) => Answer<T>(methodName, args);

		public T GetStatic<T>(string fieldName) => Answer<T>(fieldName, new object[0]);
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
