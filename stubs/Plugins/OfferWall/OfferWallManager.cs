// Stand-in for the common part of the offer-wall SDK wrappers (DMOfferWallManagerUnity, DianRuManagerUnity,
// LimeiManagerUnity, YouMiManagerUnity, WapsManagerUnity). An offer wall is an ad service, so a wall shows
// nothing and earns nothing by itself; a test's own call to GivePoints(n) stands for points earned on the
// wall. A points query (CheckPoint, DQueryPoint...) of an initialized wall spends its points and adds them to
// FileData.coinstring, the balance GetCion shows, saves and credits. FileData is in the game's assembly,
// which this one cannot reference, so it is reached by name.
using System;
using System.Reflection;
using UnityEngine;

public abstract class OfferWallManager<T> : MonoBehaviour where T : OfferWallManager<T>
{
	public static bool isActive;

	private static T mInstance;
	private static int mPoints;
	private bool mInitialized;

	/// <summary>The wrapper in the scene, or a new one on its own object when the scene has none.</summary>
	public static T instance
	{
		get
		{
			if (!mInstance)
			{
				GameObject go = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(go);
				mInstance = go.AddComponent<T>();
			}
			return mInstance;
		}
	}

	/// <summary>Test hook: points earned on this wall, handed over at the next points query.</summary>
	public static void GivePoints(int points)
	{
		mPoints += points;
	}

	protected virtual void Awake()
	{
		mInstance = (T)this;
	}

	public void offerwallInit()
	{
		mInitialized = true;
	}

	internal void QueryPoints()
	{
		if (!mInitialized || mPoints == 0)
			return;
		int points = mPoints;
		mPoints = 0;
		foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
		{
			Type fileData = assembly.GetType("FileData");
			FieldInfo field = fileData != null ? fileData.GetField("coinstring") : null;
			if (field == null)
				continue;
			int coins;
			int.TryParse((string)field.GetValue(null), out coins);
			field.SetValue(null, (coins + points).ToString());
			return;
		}
	}
}
