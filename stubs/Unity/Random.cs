// Stand-in for Unity's UnityEngine.Random: a seedable generator; Range is max-exclusive for ints, inclusive for floats.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random sRandom = new System.Random();

		public static int seed
		{
			set { sRandom = new System.Random(value); }
		}


		public static int Range(int min, int max) { return max <= min ? min : sRandom.Next(min, max); }

		public static float Range(float min, float max) { return min + (float)(sRandom.Next(0, 1 << 24) / (double)((1 << 24) - 1)) * (max - min); }

	}
}
