// Stand-in for Unity's UnityEngine.QualitySettings: holds the settings the game sets.
namespace UnityEngine
{
	public static class QualitySettings
	{
		public static int vSyncCount = 1;
	}
}
