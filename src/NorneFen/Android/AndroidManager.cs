/*
 * Caches Unity's current Android activity and a proxy Java class when the object wakes, hands out
 * proxy objects by class name, and keeps the last text sent in through AndroidLog.
 */
using UnityEngine;

namespace NorneFen.Android
{
	public class AndroidManager : ManagerBase<AndroidManager>
	{
		[System.NonSerialized]
		public AndroidJavaObject activity;
		[System.NonSerialized]
		public AndroidJavaClass proxyActivityClass;
		
		public string androidLog = "No Log";
		
		#region MonoBehaviour Functions
		
		protected override void Awake()
		{
			base.Awake();

			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"); 
			proxyActivityClass = new AndroidJavaClass("com.NorneFenGames.Android.ProxyActivity");
		}

		#endregion

		/// <summary>
		/// Send message to the AndroidManager from Android
		/// </summary>
		/// <param name='newAndroidLog'>
		/// Data
		/// </param>
		///
		public void AndroidLog(string newAndroidLog)
		{
			androidLog = newAndroidLog;
		}

		public AndroidJavaObject GetProxy(string className)
		{
			// Calls the static Java method getActivityProxy on the class loaded in Awake, so this
			// needs Awake to have run first.
			return proxyActivityClass.CallStatic<AndroidJavaObject>("getActivityProxy", className);
		}
	}
}
