using UnityEngine;
using System;

public class Logger : MonoBehaviour {

	public static void Log(string info){
		Log(info,null);
	}

	public static void Log(string info,UnityEngine.Object obj){
		#if DEBUG_ON
		if(null != obj)
			Debug.Log(info, obj);
		else
			Debug.Log(info);
		#endif
	}

	public static void LogWarning(string info){
		LogWarning(info,null);
	}
	
	public static void LogWarning(string info,UnityEngine.Object obj){
		#if DEBUG_ON
		if(null != obj)
			Debug.LogWarning(info, obj);
		else
			Debug.LogWarning(info);
		#endif
	}

	public static void LogError(string info){
		LogError(info,null);
	}
	
	public static void LogError(string info,UnityEngine.Object obj){
		#if DEBUG_ON
		if(null != obj)
			Debug.LogError(info, obj);
		else
			Debug.LogError(info);
		#endif
	}


	public static void LogException(Exception info){
		LogException(info,null);
	}
	
	public static void LogException(Exception info,UnityEngine.Object obj){
		#if DEBUG_ON
		if(null != obj)
			Debug.LogException(info, obj);
		else
			Debug.LogException(info);
		#endif
	}


}
