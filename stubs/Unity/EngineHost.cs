// Stand-in for the Unity player loop: the host's entry points (scenes, prefabs, frames, input, GUI clicks, Java classes)
// and the bookkeeping behind objects, messages, coroutines and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		class TimedDestroy
		{
			public Object target;
			public float time;
		}

		static List<GameObject> sObjects = new List<GameObject>();
		static List<Coroutine> sRoutines = new List<Coroutine>();
		static List<Object> sPendingDestroy = new List<Object>();
		static List<TimedDestroy> sTimedDestroy = new List<TimedDestroy>();
		static List<string> sSceneNames = new List<string>();
		static Dictionary<string, Action> sScenes = new Dictionary<string, Action>();
		static Dictionary<string, GameObject> sPrefabs = new Dictionary<string, GameObject>();
		static Dictionary<string, object> sJavaClasses = new Dictionary<string, object>();
		static Dictionary<Type, Dictionary<string, MethodInfo[]>> sMethods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
		static HashSet<KeyCode> sKeysPending = new HashSet<KeyCode>();
		static HashSet<KeyCode> sKeysNow = new HashSet<KeyCode>();
		static List<string> sClicksPending = new List<string>();
		static List<string> sClicksNow = new List<string>();
		static string sPendingLevel;
		static AsyncOperation sPendingLevelOp;
		static bool sInStep;

		public static string resourcesPath = "src/Resources";
		public static string persistentDataPath = "userdata";
		public static bool quitRequested;
		// A touch held on the screen between the host's press and release (Input.GetMouseButton(0)).
		public static bool touching;
		public static List<string> guiTexts = new List<string>();
		// A development build (Debug.isDebugBuild); a release player's by default.
		public static bool debugBuild;

		#region Host API
		public static void RegisterScene(string name, Action build)
		{
			if (!sScenes.ContainsKey(name)) sSceneNames.Add(name);
			sScenes[name] = build;
		}

		// Marks the object (and its children) as a prefab asset: out of the scene, no frames, no Awake for components added later.
		public static void RegisterPrefab(string path, GameObject prefab)
		{
			List<GameObject> all = new List<GameObject>();
			prefab.Collect(all, true);
			foreach (GameObject g in all) g.mIsAsset = true;
			sPrefabs[path] = prefab;
		}

		internal static GameObject GetPrefab(string path)
		{
			GameObject g;
			return sPrefabs.TryGetValue(path, out g) && g ? g : null;
		}

		internal static List<Object> PrefabsUnder(string folder)
		{
			List<Object> r = new List<Object>();
			string prefix = folder.TrimEnd('/') + "/";
			foreach (KeyValuePair<string, GameObject> kv in sPrefabs) if (kv.Key.StartsWith(prefix, StringComparison.Ordinal) && kv.Value) r.Add(kv.Value);
			return r;
		}

		public static void RegisterJavaClass(string className, object javaSide) { sJavaClasses[className] = javaSide; }

		internal static object GetJavaClass(string className)
		{
			object o;
			return sJavaClasses.TryGetValue(className, out o) ? o : null;
		}

		public static void SetKeyDown(KeyCode key) { sKeysPending.Add(key); }

		internal static bool IsKeyDown(KeyCode key) { return sKeysNow.Contains(key); }

		public static void ClickGui(string text) { sClicksPending.Add(text); }

		internal static bool TakeClick(string text) { return text != null && sClicksNow.Remove(text); }

		public static IEnumerable<GameObject> allObjects { get { return SceneObjects(); } }

		// Destroys every object and forgets time and coroutines (scenes, prefabs and Java classes stay registered).
		public static void Reset()
		{
			foreach (GameObject g in SceneObjects()) if (g.transform.parent == null) DestroyNow(g);
			sObjects.RemoveAll(g => !g.mIsAsset);
			sRoutines.Clear();
			sPendingDestroy.Clear();
			sTimedDestroy.Clear();
			sPendingLevel = null;
			sKeysPending.Clear();
			sKeysNow.Clear();
			sClicksPending.Clear();
			sClicksNow.Clear();
			guiTexts.Clear();
			quitRequested = false;
			touching = false;
			debugBuild = false;
			Time.ResetClock();
			Application.mLoadedLevelName = "";
		}
		#endregion

		#region Frame
		/// <summary>
		/// No FixedUpdate runs in this stub's frame, unlike Unity's player loop, which calls it at
		/// fixed steps before Update.
		/// </summary>
		public static void Step(float deltaTime)
		{
			sInStep = true;
			try
			{
				WWW.WaitPending(deltaTime);
				Time.Advance(deltaTime);
				sKeysNow = sKeysPending;
				sKeysPending = new HashSet<KeyCode>();

				foreach (MonoBehaviour mb in Behaviours())
				{
					if (mb.mStarted || !Runs(mb)) continue;
					mb.mStarted = true;
					object r = CallMethod(mb, "Start", null, 0);
					if (r is IEnumerator && !mb.mDestroyed && mb.mGameObject.activeInHierarchy) StartRoutine(mb, (IEnumerator)r, "Start");
				}
				foreach (MonoBehaviour mb in Behaviours()) if (mb.mStarted && Runs(mb)) CallMessage(mb, "Update");
				foreach (Object ps in FindAll(typeof(ParticleSystem), false)) ((ParticleSystem)ps).Collide();
				RunRoutines(false);
				foreach (MonoBehaviour mb in Behaviours()) if (mb.mStarted && Runs(mb)) CallMessage(mb, "LateUpdate");

				List<string> texts = new List<string>();
				guiTexts = texts;
				sClicksNow = sClicksPending;
				sClicksPending = new List<string>();
				// OnGUI runs once a frame in this stub, while Unity calls it for each GUI event,
				// such as layout and repaint, so usually more than once a frame.
				foreach (MonoBehaviour mb in Behaviours()) if (mb.mStarted && Runs(mb)) CallMessage(mb, "OnGUI");
				sClicksNow.Clear();
				RunRoutines(true);

				RunDestroys();
				sKeysNow.Clear();
				if (sPendingLevel != null)
				{
					string level = sPendingLevel;
					AsyncOperation op = sPendingLevelOp;
					sPendingLevel = null;
					sPendingLevelOp = null;
					LoadScene(level);
					if (op != null) op.mDone = true;
				}
			}
			finally
			{
				sInStep = false;
			}
		}

		static bool Runs(MonoBehaviour mb) { return !mb.mDestroyed && mb.mEnabled && mb.mAwoken && mb.mGameObject.activeInHierarchy; }

		static void RunDestroys()
		{
			for (int i = sTimedDestroy.Count - 1; i >= 0; --i)
			{
				if (sTimedDestroy[i].time > Time.time) continue;
				sPendingDestroy.Add(sTimedDestroy[i].target);
				sTimedDestroy.RemoveAt(i);
			}
			List<Object> list = sPendingDestroy;
			sPendingDestroy = new List<Object>();
			foreach (Object o in list) DestroyNow(o);
		}


		static void RunRoutines(bool endOfFrame)
		{
			foreach (Coroutine c in sRoutines.ToArray())
			{
				if (c.mDone) continue;
				if (c.mOwner.mDestroyed || !c.mOwner.mGameObject.activeInHierarchy) { c.Stop(); continue; }
				if (!endOfFrame && c.mStartFrame == Time.frameCount) continue;
				if (!c.Ready(endOfFrame)) continue;
				Resume(c);
			}
			sRoutines.RemoveAll(c => c.mDone);
		}

		// Advances a coroutine; one that finishes resumes at once the coroutines that yielded it.
		static void Resume(Coroutine c)
		{
			c.mStartFrame = Time.frameCount;
			c.Advance();
			if (!c.mDone) return;
			foreach (Coroutine w in sRoutines.ToArray())
				if (w.mWait == (object)c && !w.mDone && !w.mOwner.mDestroyed && w.mOwner.mGameObject.activeInHierarchy) Resume(w);
		}
		#endregion

		#region Objects
		internal static void Register(GameObject g) { sObjects.Add(g); }

		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject g in sObjects.ToArray()) if (!g.mDestroyed && !g.mIsAsset) yield return g;
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> r = new List<MonoBehaviour>();
			foreach (GameObject g in SceneObjects())
				foreach (Component c in g.mComponents) if (c is MonoBehaviour && !c.mDestroyed) r.Add((MonoBehaviour)c);
			return r;
		}

		internal static IEnumerable<Object> FindAll(Type type, bool includeAll)
		{
			foreach (GameObject g in sObjects.ToArray())
			{
				if (g.mDestroyed) continue;
				if (!includeAll && (g.mIsAsset || !g.activeInHierarchy)) continue;
				if (type.IsInstanceOfType(g)) yield return g;
				foreach (Component c in g.mComponents.ToArray()) if (!c.mDestroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static Array ToArray(IEnumerable items, Type type)
		{
			List<object> list = new List<object>();
			foreach (object o in items) list.Add(o);
			Type element = typeof(Object).IsAssignableFrom(type) ? type : typeof(Component);
			Array a = Array.CreateInstance(element, list.Count);
			for (int i = 0; i < list.Count; ++i) a.SetValue(list[i], i);
			return a;
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			if (t > 0f) sTimedDestroy.Add(new TimedDestroy { target = obj, time = Time.time + t });
			else if (!sPendingDestroy.Contains(obj)) sPendingDestroy.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj)) return;
			if (obj is GameObject)
			{
				GameObject go = (GameObject)obj;
				List<GameObject> all = new List<GameObject>();
				go.Collect(all, true);
				foreach (GameObject g in all)
					if (g.activeInHierarchy)
						foreach (Component c in g.mComponents.ToArray())
						{
							MonoBehaviour mb = c as MonoBehaviour;
							if (mb != null && mb.mAwoken && mb.mEnabled && !mb.mDestroyed) CallMessage(mb, "OnDisable");
						}
				foreach (GameObject g in all)
					foreach (Component c in g.mComponents.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && mb.mAwoken && !mb.mDestroyed) CallMessage(mb, "OnDestroy");
					}
				if (go.mTransform.mParent != null) go.mTransform.mParent.mChildren.Remove(go.mTransform);
				foreach (GameObject g in all)
				{
					sObjects.Remove(g);
					foreach (Component c in g.mComponents) Forget(c);
					g.mDestroyed = true;
				}
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			}
			else if (obj is Component)
			{
				Component c = (Component)obj;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.mAwoken && !mb.mDestroyed)
				{
					if (mb.mEnabled && mb.mGameObject.activeInHierarchy) CallMessage(mb, "OnDisable");
					CallMessage(mb, "OnDestroy");
				}
				c.mGameObject.mComponents.Remove(c);
				Forget(c);
			}
			else
			{
				obj.mDestroyed = true;
			}
		}

		static void Forget(Component c)
		{
			c.mDestroyed = true;
			StopRoutines(c, null);
		}

		// Makes a change that can alter activeInHierarchy in root's hierarchy (passed to the change), then ActivityChanged.
		internal static void ChangeActivity(GameObject root, Action<List<GameObject>> change)
		{
			List<GameObject> all = new List<GameObject>();
			root.Collect(all, true);
			bool[] before = new bool[all.Count];
			for (int i = 0; i < all.Count; ++i) before[i] = all[i].activeInHierarchy;
			change(all);
			ActivityChanged(all, before);
		}

		// Awake/OnEnable/OnDisable for objects whose activeInHierarchy changed.
		internal static void ActivityChanged(List<GameObject> all, bool[] before)
		{
			for (int i = 0; i < all.Count; ++i)
			{
				GameObject g = all[i];
				if (g.mDestroyed || g.mIsAsset) continue;
				bool now = g.activeInHierarchy;
				if (now == before[i]) continue;
				foreach (Component c in g.mComponents.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null && now && !c.mDestroyed) c.Activated();
					if (mb == null || mb.mDestroyed) continue;
					if (now)
					{
						if (!mb.mAwoken)
						{
							mb.mAwoken = true;
							CallMessage(mb, "Awake");
						}
						if (mb.mEnabled && !mb.mDestroyed && g.activeInHierarchy) CallMessage(mb, "OnEnable");
					}
					else
					{
						StopRoutines(mb, null);
						if (mb.mAwoken && mb.mEnabled) CallMessage(mb, "OnDisable");
					}
				}
			}
		}
		#endregion

		#region Scenes
		internal static AsyncOperation LoadLevel(string name, bool async)
		{
			AsyncOperation op = new AsyncOperation();
			if (!sScenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return op;
			}
			if (sInStep)
			{
				sPendingLevel = name;
				sPendingLevelOp = op;
			}
			else
			{
				LoadScene(name);
				op.mDone = true;
			}
			return op;
		}

		internal static int LevelIndex(string name) { return sSceneNames.IndexOf(name); }

		static void LoadScene(string name)
		{
			foreach (GameObject g in SceneObjects())
				if (g.mTransform.mParent == null && !g.mDontDestroy) DestroyNow(g);
			Application.mLoadedLevelName = name;
			sScenes[name]();
			int level = LevelIndex(name);
			foreach (MonoBehaviour mb in Behaviours()) if (Runs(mb)) CallMethod(mb, "OnLevelWasLoaded", level, 1);
		}
		#endregion

		#region Reflection
		static MethodInfo[] Methods(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!sMethods.TryGetValue(type, out byName)) sMethods[type] = byName = new Dictionary<string, MethodInfo[]>();
			MethodInfo[] found;
			if (byName.TryGetValue(name, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) list.Add(m);
			found = list.ToArray();
			byName[name] = found;
			return found;
		}

		// argMode: 0 = no argument, 1 = the value (methods without parameters accepted), -1 = prefer no argument.
		static MethodInfo Pick(MonoBehaviour mb, string name, object value, int argMode)
		{
			MethodInfo none = null;
			foreach (MethodInfo m in Methods(mb.GetType(), name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0)
				{
					if (argMode != 1) return m;
					if (none == null) none = m;
				}
				else if (argMode != 0 && (value == null || ps[0].ParameterType.IsInstanceOfType(value)))
				{
					if (argMode == 1) return m;
				}
			}
			if (none != null) return none;
			if (argMode == -1)
				foreach (MethodInfo m in Methods(mb.GetType(), name)) if (m.GetParameters().Length == 1) return m;
			return null;
		}

		internal static void CallMessage(MonoBehaviour mb, string name) { CallMethod(mb, name, null, 0); }

		// Calls the method by reflection (see TryCall). Returns the method's result.
		internal static object CallMethod(MonoBehaviour mb, string name, object value, int argMode)
		{
			object result;
			TryCall(mb, name, value, argMode, out result);
			return result;
		}

		// Calls the method by reflection; an exception inside is logged as Unity logs it. False when there is no such method.
		internal static bool TryCall(MonoBehaviour mb, string name, object value, int argMode, out object result)
		{
			result = null;
			MethodInfo m = Pick(mb, name, value, argMode);
			if (m == null) return false;
			object[] args = null;
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				args = new object[] { value == null && pt.IsValueType ? Activator.CreateInstance(pt) : value };
			}
			try
			{
				result = m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			return true;
		}
		#endregion

		#region Coroutines
		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine { mOwner = owner, mMethodName = methodName, mStartFrame = Time.frameCount };
			c.mStack.Push(routine);
			sRoutines.Add(c);
			c.Advance();
			return c;
		}

		internal static void StopRoutines(Component owner, string methodName)
		{
			foreach (Coroutine c in sRoutines)
			{
				if (c.mOwner != (object)owner) continue;
				if (methodName != null && c.mMethodName != methodName) continue;
				c.Stop();
			}
		}

		internal static void SendToAll(string method)
		{
			foreach (MonoBehaviour mb in Behaviours()) if (Runs(mb)) CallMessage(mb, method);
		}
		#endregion
	}
}
