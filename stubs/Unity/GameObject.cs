// Stand-in for Unity's UnityEngine.GameObject: components, activity, tags and layers, messages by reflection, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> mComponents = new List<Component>();
		internal Transform mTransform;
		internal bool mActiveSelf = true;
		internal bool mDontDestroy;
		internal bool mIsAsset;
		string mTag = "Untagged";

		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, null) { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			mTransform = new Transform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			EngineHost.Register(this);
			if (components != null) foreach (Type t in components) AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return mTransform; } }

		public string tag
		{
			get { return mTag; }
			set { mTag = value ?? "Untagged"; }
		}

		public bool activeSelf { get { return mActiveSelf; } }

		public bool activeInHierarchy
		{
			get { return mActiveSelf && (mTransform.mParent == null || mTransform.mParent.mGameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (mActiveSelf == value) return;
			EngineHost.ChangeActivity(this, all => mActiveSelf = value);
		}

		public void SetActiveRecursively(bool state)
		{
			EngineHost.ChangeActivity(this, all => { foreach (GameObject g in all) g.mActiveSelf = state; });
		}

		// This object and its descendants, depth first.
		internal void Collect(List<GameObject> list, bool includeInactive)
		{
			if (!includeInactive && !mActiveSelf) return;
			list.Add(this);
			foreach (Transform c in mTransform.mChildren) c.mGameObject.Collect(list, includeInactive);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		#region Components
		public Component AddComponent(Type type)
		{
			// Only the first type named by each RequireComponent is added here, unlike Unity,
			// which adds every type the attribute names (up to three).
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.mGameObject = this;
			mComponents.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null && !mIsAsset && activeInHierarchy) c.Activated();
			if (mb != null && !mIsAsset && activeInHierarchy)
			{
				mb.mAwoken = true;
				EngineHost.CallMessage(mb, "Awake");
				if (mb.mEnabled && !mb.mDestroyed) EngineHost.CallMessage(mb, "OnEnable");
			}
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in mComponents) if (type.IsInstanceOfType(c) && !c.mDestroyed) return c;
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in mComponents) if (c is T && !c.mDestroyed) return (T)(object)c;
			return default(T);
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> r = new List<Component>();
			foreach (Component c in mComponents) if (type.IsInstanceOfType(c) && !c.mDestroyed) r.Add(c);
			return (Component[])EngineHost.ToArray(r, type);
		}

		public T[] GetComponents<T>()
		{
			List<T> r = new List<T>();
			foreach (Component c in mComponents) if (c is T && !c.mDestroyed) r.Add((T)(object)c);
			return r.ToArray();
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			List<GameObject> all = new List<GameObject>();
			if (includeInactive || activeInHierarchy) Collect(all, includeInactive);
			foreach (GameObject g in all)
			{
				Component c = g.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<GameObject> all = new List<GameObject>();
			if (includeInactive || activeInHierarchy) Collect(all, includeInactive);
			List<Component> r = new List<Component>();
			foreach (GameObject g in all) r.AddRange(g.GetComponents(type));
			return (Component[])EngineHost.ToArray(r, type);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> r = new List<T>();
			foreach (Component c in GetComponentsInChildren(typeof(T), includeInactive)) r.Add((T)(object)c);
			return r.ToArray();
		}
		#endregion

		#region Messages
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// Calls methodName on every script of this object; true when one had it.
		bool Deliver(string methodName, object value)
		{
			if (mDestroyed || !activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in mComponents.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.mDestroyed) continue;
				object r;
				if (!EngineHost.TryCall(mb, methodName, value, 1, out r)) continue;
				any = true;
				if (r is System.Collections.IEnumerator && mb.mGameObject.activeInHierarchy)
					EngineHost.StartRoutine(mb, (System.Collections.IEnumerator)r, methodName);
			}
			return any;
		}
		#endregion

		#region Find
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (GameObject g in EngineHost.SceneObjects())
			{
				if (!g.activeInHierarchy) continue;
				if (name[0] == '/' && g.mTransform.mParent != null) continue;
				if (slash < 0)
				{
					if (g.name == name) return g;
				}
				else if (g.name == first)
				{
					Transform t = g.mTransform.Find(path.Substring(slash + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
			}
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives null here, unlike Unity, which throws a UnityException.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject g in EngineHost.SceneObjects()) if (g.mTag == tag && g.activeInHierarchy) return g;
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives an empty array here, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> r = new List<GameObject>();
			foreach (GameObject g in EngineHost.SceneObjects()) if (g.mTag == tag && g.activeInHierarchy) r.Add(g);
			return r.ToArray();
		}
		#endregion
	}
}
