// Stand-in for Android's UnitySendMessage(objectName, method, text): the Java side's answers wait here and
// reach the game on the next frame, as GameObject.Find(objectName).SendMessage(method, text) (a null
// text calls the method with no argument).
using System.Collections.Generic;
using UnityEngine;

public class UnitySendMessageQueue : MonoBehaviour
{
	private static UnitySendMessageQueue mInstance;
	private readonly List<string[]> mMessages = new List<string[]>();
	private readonly List<int> mFrames = new List<int>();

	public static void Post(string objectName, string method, string text)
	{
		if (!mInstance)
		{
			GameObject go = new GameObject("UnitySendMessage");
			DontDestroyOnLoad(go);
			mInstance = go.AddComponent<UnitySendMessageQueue>();
		}
		mInstance.mMessages.Add(new string[] { objectName, method, text });
		mInstance.mFrames.Add(Time.frameCount);
	}

	void Update()
	{
		while (mMessages.Count > 0 && mFrames[0] < Time.frameCount)
		{
			string[] message = mMessages[0];
			mMessages.RemoveAt(0);
			mFrames.RemoveAt(0);
			GameObject target = GameObject.Find(message[0]);
			if (!target)
				Debug.LogWarning("UnitySendMessage: no object named " + message[0] + " for " + message[1]);
			else
				target.SendMessage(message[1], message[2]);
		}
	}
}
