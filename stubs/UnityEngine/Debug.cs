// Stand-in for the Unity engine: Debug (logs to the console) and the Application log event types.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Debug
	{
		static void Write(LogType type, string message, string stackTrace)
		{
			string line;
			switch (type)
			{
				case LogType.Warning:
					line = "Warning: " + message;
					break;
				case LogType.Error:
				case LogType.Assert:
					line = "Error: " + message;
					break;
				case LogType.Exception:
					line = "Exception: " + message;
					break;
				default:
					line = message;
					break;
			}
			Console.WriteLine(line);
			Application.RaiseLog(message, stackTrace, type);
		}

		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		public static void Log(object message) { Write(LogType.Log, Text(message), ""); }
		/// <summary>
		/// The context object is ignored in this stub, while Unity uses it to highlight that object
		/// from the console entry.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, Text(message), ""); }
		public static void LogWarning(object message) { Write(LogType.Warning, Text(message), ""); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, Text(message), ""); }
		public static void LogError(object message) { Write(LogType.Error, Text(message), ""); }
		public static void LogError(object message, Object context) { Write(LogType.Error, Text(message), ""); }

		public static void LogException(Exception exception)
		{
			string trace = exception.StackTrace ?? "";
			string first = trace.Split('\n')[0].Trim();
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + (first.Length > 0 ? " (" + first + ")" : ""), trace);
		}

		public static void LogException(Exception exception, Object context)
		{
			LogException(exception);
		}

		public static void Assert(bool condition)
		{
			if (!condition)
				Write(LogType.Assert, "Assertion failed", Environment.StackTrace);
		}

		public static void Assert(bool condition, object message)
		{
			if (!condition)
				Write(LogType.Assert, Text(message), Environment.StackTrace);
		}

		public static void Assert(bool condition, string message)
		{
			if (!condition)
				Write(LogType.Assert, message, Environment.StackTrace);
		}

		/// <summary>
		/// This body is empty here, while in Unity this call pauses the editor.
		/// </summary>
		public static void Break() { }
	}
}
