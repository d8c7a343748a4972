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

		public static float value { get { return (float)sRandom.NextDouble(); } }

		public static int Range(int min, int max) { return max <= min ? min : sRandom.Next(min, max); }

		public static float Range(float min, float max) { return min + (float)(sRandom.Next(0, 1 << 24) / (double)((1 << 24) - 1)) * (max - min); }

		public static Vector2 insideUnitCircle
		{
			get
			{
				double a = sRandom.NextDouble() * 2 * System.Math.PI, r = System.Math.Sqrt(sRandom.NextDouble());
				return new Vector2((float)(r * System.Math.Cos(a)), (float)(r * System.Math.Sin(a)));
			}
		}
	}
}
