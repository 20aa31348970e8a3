// Stand-in for UnityEngine.Debug (Unity 5 API): each log prints a line to standard output; errors are kept in Engine.Errors.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		public static void Log(object message) { Console.WriteLine(Text(message)); }
		public static void LogError(object message)
		{
			Engine.Errors.Add(Text(message));
			Console.WriteLine("Error: " + Text(message));
		}
		public static void LogException(Exception exception)
		{
			Engine.Errors.Add(exception.ToString());
			Console.WriteLine("Exception: " + exception);
		}
	}
}
