using System;
using NorneFen.Logic;
using NorneFen.Util;
using UnityEngine;


namespace NorneFen
{
	public class AppManager : ManagerBase<AppManager>
	{
		public string	appName = "<Enter Your Simple App Name>";
		public int		sleepTimeout;
		public bool		neverSleep;

		protected override void Awake()
		{
			base.Awake();

			if(neverSleep)
			{
				Screen.sleepTimeout = SleepTimeout.NeverSleep;
			}
			else
			{
				Screen.sleepTimeout = sleepTimeout;
			}
		}
	}

	/// <summary>
	/// Base for singleton managers. isPrefab stays true until Awake runs, which separates scene
	/// instances from prefab or asset copies.
	/// </summary>
	public class Manager : DataContainer, IPrefab
	{
		private	bool	mIsPrefab = true;
		public	bool	isPrefab { get { return mIsPrefab; } }

		public static T GetPrefab<T>(T[] objects) where T : UnityEngine.MonoBehaviour, IPrefab
		{
			foreach(T obj in objects)
			{
				if(obj.isPrefab)
				{
					return obj;
				}
			}
			
			return default(T);
		}

		/// <summary>
		/// Searches loaded objects only while the cached prefab is missing or destroyed.
		/// </summary>
		public static T GetPrefab<T>(ref T prefab) where T : UnityEngine.MonoBehaviour, IPrefab
		{
			if(!prefab)
			{
				prefab = GetPrefab(Resources.FindObjectsOfTypeAll(typeof(T)) as T[]);
			}
			
			return prefab;
		}

		/// <summary>
		/// Outside play mode an inactive cached object is dropped, and the prefab is returned in
		/// its place. In play mode the scene is searched first, then ManagerLauncher without
		/// creating a new manager.
		/// </summary>
		public static T GetInstance<T>(ref T instance) where T : UnityEngine.MonoBehaviour, IPrefab
		{
			// <ADD> Fix the problem that it doesn't understand that it is destroyed when it checks whether Instance is destroyed.
			if(instance && !Application.isPlaying)
			{
				// When the scene is not playing, regard that it is not destroyed.
				if(!instance.gameObject.activeSelf)
				{
					instance = null;
				}
			}

			if(!instance)
			{
				if(!Application.isPlaying)
				{
					// 에디터에서는 Prefab을 반환함.
					instance = GetPrefab(Resources.FindObjectsOfTypeAll(typeof(T)) as T[]);
					
					if(!instance)
					{
						instance = ManagerLauncher.instance.GetManager<T>(false);
					}
					
					return instance;
				}
				
				instance = FindObjectOfType(typeof(T)) as T;
				
				if(!instance && ManagerLauncher.instance)
				{
					instance = ManagerLauncher.instance.GetManager<T>(false);
				}
			}
			
			return instance;
		}

		// <ADD> Modify MonoBehaviour's Awake as a virtual method.
		protected virtual void Awake()
		{
			mIsPrefab = false;
		}
	}
	
	// The common part of the game that manages each field in the game, such as lobby and battle field, and keeps at least one in each field.
	public class ManagerBase<T> : Manager where T : DataContainer, IPrefab
	{
		private	static T	mPrefab;
		public static T prefab { get { return GetPrefab<T>(ref mPrefab); } }

		private	static T	mInstance;
		public static T instance { get { return GetInstance<T>(ref mInstance); } }

		/// <summary>
		/// Moves DataManager's bindings from the prefab to this live instance. This needs
		/// DataManager to exist before any other manager wakes.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			DataManager.instance.ReplaceDataContainer(ManagerBase<T>.prefab, this);
		}
	}

	public class ManagerSerializer<T> : DataSerializer, IPrefab where T : DataSerializer, IPrefab
	{
		private	bool		mIsPrefab = true;
		public	bool		isPrefab { get { return mIsPrefab; } }

		private	static T	mPrefab;
		public static T prefab { get { return Manager.GetPrefab<T>(ref mPrefab); } }
		
		private	static T	mInstance;
		public static T instance { get { return Manager.GetInstance<T>(ref mInstance); } }
		
		protected virtual void Awake()
		{
			mIsPrefab = false;
		}
	}
	
	// The common part of the game that manages each field in the game, such as lobby and battle field, and keeps at least one in each field.
	public class ManagerLogic<T, S> : LogicStatusBase<S>, IPrefab where T : DataContainer, IPrefab where S : struct, IComparable, IConvertible, IFormattable
	{	
		private	bool	mIsPrefab = true;
		public	bool	isPrefab { get { return mIsPrefab; } }

		private	static T	mPrefab;
		public static T prefab { get { return Manager.GetPrefab<T>(ref mPrefab); } }
		
		private	static T	mInstance;
		public static T instance { get { return Manager.GetInstance<T>(ref mInstance); } }

		/// <summary>
		/// The prefab's bindings and status listeners are moved or copied before base.Awake, so
		/// status changes made during base.Awake already reach them.
		/// </summary>
		protected override void Awake()
		{
			mIsPrefab = false;
			DataManager.instance.ReplaceDataContainer(ManagerLogic<T, S>.prefab, this);
			(ManagerLogic<T, S>.prefab as LogicStatusBase<S>).SetReplacement(this);

			// Copy event.
			this.onChangeStatus.CopyFrom((ManagerLogic<T, S>.prefab as LogicStatusBase<S>).onChangeStatus);
			this.onChangeStatusBase.CopyFrom((ManagerLogic<T, S>.prefab as LogicStatusBase<S>).onChangeStatusBase);
			
			base.Awake();
		}
	}
	
	/// <summary>
	/// Owns the "Managers" resource. In play mode one copy is created and kept across scene loads.
	/// </summary>
	public class ManagerLauncher : UnityEngine.MonoBehaviour
	{
		public const string				managerResourceName			= "Managers";

		private static ManagerLauncher		mInstance;
		public static ManagerLauncher instance
		{
			get
			{
				if(mQuitting) return null;

				if(!mInstance)
				{
					if(!UnityEngine.Application.isPlaying)
					{
						ManagerLauncher[] managerLaunchers = UnityEngine.Resources.FindObjectsOfTypeAll(typeof(ManagerLauncher)) as ManagerLauncher[];
						if(managerLaunchers != null && managerLaunchers.Length > 0)
						{
							mInstance = managerLaunchers[0];
						}
						else
						{
							// Throws if the "Managers" resource is missing, because GetComponent
							// is called on a null result.
							mInstance = (UnityEngine.Resources.Load(managerResourceName) as UnityEngine.GameObject).GetComponent<ManagerLauncher>();
						}
						
						if(!mInstance)
						{
							Logger.LogException(new System.Exception("Can't find resource '" + managerResourceName + "' in resources folder !!!"));
						}
						
						return mInstance;
					}
					
					mInstance = UnityEngine.Object.FindObjectOfType(typeof(ManagerLauncher)) as ManagerLauncher;
					
					if(!mInstance)
					{
						ManagerLauncher managerResource = (UnityEngine.Resources.Load(managerResourceName) as UnityEngine.GameObject).GetComponent<ManagerLauncher>();
						
						if(!managerResource)
						{
							Logger.LogException(new System.Exception("Can't find resource '" + managerResourceName + "' in resources folder !!!"));
						}
						
						mInstance = Generic.Instantiate(managerResource);
					}
				}
				
				return mInstance;
			}
		}

		public static void CheckLoaded()
		{
			if(!instance)
			{
				Logger.LogWarning("ManagerLauncher.CheckLoad() warning : no instance !!!");
			}
		}
		
		private void Awake()
		{
			UnityEngine.Object.DontDestroyOnLoad(this);
		}
		
		// Set when application quits. After this, instance always return null to avoid unexpected instantiation.
		private static bool mQuitting;
		private void OnApplicationQuit()
		{
			mQuitting = true;
		}
		
		// Get the managers that manages logic required for the entire game.
		public T GetManager<T>(bool addManager) where T : UnityEngine.MonoBehaviour
		{
			T manager = UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
			
			// In case that the Manager does not exist, generate a new Manager and return the Manager.
			if(!manager && addManager)
			{
				// A new manager is parented under the launcher, so it shares DontDestroyOnLoad and
				// persists across scenes.
				manager = new UnityEngine.GameObject().AddComponent<T>();
				manager.transform.parent = transform;
			}
			
			return manager;
		}
	}
}
