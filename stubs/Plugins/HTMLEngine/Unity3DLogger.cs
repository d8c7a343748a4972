// Stand-in for HTMLEngine's Unity3DLogger: writes the engine's messages with Debug.Log.
using UnityEngine;

namespace HTMLEngine.Unity3D
{
	public class Unity3DLogger : HtLogger
	{
		public override void Log(string message)
		{
			Debug.Log("HTMLEngine: " + message);
		}
	}
}
