// Stand-in for Unity's UnityEngine.Time: the clock that EngineHost.Step advances.
namespace UnityEngine
{
	public static class Time
	{
		static float sTime;
		static float sDeltaTime;
		static float sUnscaledDeltaTime;
		static float sRealtime;
		static float sLevelLoadTime;
		static int sFrameCount;

		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;

		public static float time { get { return sTime; } }
		public static float deltaTime { get { return sDeltaTime; } }
		public static float unscaledDeltaTime { get { return sUnscaledDeltaTime; } }
		public static float realtimeSinceStartup { get { return sRealtime; } }
		public static float timeSinceLevelLoad { get { return sTime - sLevelLoadTime; } }
		public static int frameCount { get { return sFrameCount; } }

		internal static void Advance(float dt)
		{
			++sFrameCount;
			sUnscaledDeltaTime = dt;
			sDeltaTime = dt * timeScale;
			sTime += sDeltaTime;
			sRealtime += dt;
		}

		internal static void LevelLoaded() { sLevelLoadTime = sTime; }

		internal static void ResetClock()
		{
			sTime = sDeltaTime = sUnscaledDeltaTime = sRealtime = sLevelLoadTime = 0f;
			sFrameCount = 0;
			timeScale = 1f;
		}
	}
}
