// Stand-in for Unity's UnityEngine.Time: the clock that EngineHost.Step advances.
namespace UnityEngine
{
	public static class Time
	{
		static float sTime;
		static float sDeltaTime;
		static float sRealtime;
		static int sFrameCount;

		public static float timeScale = 1f;

		public static float time { get { return sTime; } }
		public static float deltaTime { get { return sDeltaTime; } }
		public static float realtimeSinceStartup { get { return sRealtime; } }
		public static int frameCount { get { return sFrameCount; } }

		internal static void Advance(float dt)
		{
			++sFrameCount;
			sDeltaTime = dt * timeScale;
			sTime += sDeltaTime;
			sRealtime += dt;
		}

		internal static void ResetClock()
		{
			sTime = sDeltaTime = sRealtime = 0f;
			sFrameCount = 0;
			timeScale = 1f;
		}
	}
}
