// Stand-in for Unity's UnityEngine.Application: levels through EngineHost's scene builders, paths, quit, log callback.
namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static LogCallback sLogCallback;
		static bool sInLogCallback;
		internal static string mLoadedLevelName = "";

		public static int targetFrameRate = -1;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>
		/// This is fixed at true here. In Unity it is false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static bool isDebugBuild { get { return EngineHost.debugBuild; } }
		public static string persistentDataPath { get { return EngineHost.persistentDataPath; } }
		public static string loadedLevelName { get { return mLoadedLevelName; } }

		public static void LoadLevel(string name) { EngineHost.LoadLevel(name, false); }
		public static AsyncOperation LoadLevelAsync(string name) { return EngineHost.LoadLevel(name, true); }

		public static void Quit()
		{
			if (EngineHost.quitRequested) return;
			EngineHost.quitRequested = true;
			EngineHost.SendToAll("OnApplicationQuit");
		}

		/// <summary>
		/// OpenURL and CaptureScreenshot only write a log line here. Unity opens the URL and writes
		/// the screenshot file.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

		public static void CaptureScreenshot(string filename) { Debug.Log("CaptureScreenshot " + filename); }

		public static void RegisterLogCallback(LogCallback handler) { sLogCallback = handler; }

		internal static void Logged(string condition, string stackTrace, LogType type)
		{
			if (sLogCallback == null || sInLogCallback) return;
			sInLogCallback = true;
			try
			{
				sLogCallback(condition, stackTrace, type);
			}
			finally
			{
				sInLogCallback = false;
			}
		}
	}
}
