// Stand-in for Unity's UnityEngine.MonoBehaviour: script components with coroutines, driven by EngineHost.Step.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Script component base whose coroutine calls all go through EngineHost, which starts, names
	/// and stops the routines of this component.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool mAwoken;
		internal bool mStarted;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) return null;
			if (!mGameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return EngineHost.StartRoutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			object r = EngineHost.CallMethod(this, methodName, value, value != null ? 1 : -1);
			IEnumerator e = r as IEnumerator;
			if (e == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			if (!mGameObject.activeInHierarchy) return null;
			return EngineHost.StartRoutine(this, e, methodName);
		}

		public void StopCoroutine(string methodName) { EngineHost.StopRoutines(this, methodName); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
		public void StopAllCoroutines() { EngineHost.StopRoutines(this, null); }

	}
}
