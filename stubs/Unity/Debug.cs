// Stand-in for Unity's UnityEngine.Debug: logs to standard error and to the callbacks given to Application.RegisterLogCallback.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild { get { return EngineHost.debugBuild; } }

		public static void Log(object message) { Write(LogType.Log, message, ""); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, ""); }
		public static void LogError(object message) { Write(LogType.Error, message, ""); }
		/// <summary>
		/// Unlike Unity, which logs the exception as given, this stub first unwraps reflection
		/// wrappers to their inner cause.
		/// </summary>
		public static void LogException(Exception exception)
		{
			while (exception is System.Reflection.TargetInvocationException && exception.InnerException != null) exception = exception.InnerException;
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
		}

		static void Write(LogType type, object message, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.Error.WriteLine(type == LogType.Log ? text : type + ": " + text + (stackTrace.Length > 0 ? "\n" + stackTrace : ""));
			Application.Logged(text, stackTrace, type);
		}
	}
}
