/*
 * PerfManager holds a quality option level, stores it in PlayerPrefs as JSON, and pushes it to
 * registered IPerfHandler objects whenever it changes. PerfParticleSystem is one such handler.
 * Each of its option entries keeps a particle system's GameObject active only while the level lies
 * within that entry's inclusive range. With noChangeInPlaying, a change waits until the effect has
 * finished, and Update polls for that. In edit mode, an empty option list is filled from child
 * particle systems.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

namespace NorneFen
{
///////////////////////////////////////////////////////////////
//
//  Class PerfManager
//
///////////////////////////////////////////////////////////////

	public class PerfManager : ManagerBase<PerfManager>
	{
		public string KEY = "Performance";
		private int mOptionLevel;
		public int optionLevel
		{
			get { return mOptionLevel;}
			set 
			{
				// Setting an equal value neither notifies nor saves. A loaded level of 0 therefore
				// does nothing, while any other loaded level notifies and is saved again.
				if (mOptionLevel == value)
				{
					return;
				}
				mOptionLevel = value;
				NotifyOptionLevel();
				Save();
			}
		}

		protected HashSet<IPerfHandler> mHandlers = new HashSet<IPerfHandler>();

		protected override void Awake()
		{
			base.Awake();
			
			Load ();
		}

		public void RegisterHandler(IPerfHandler handler)
		{
			if (!mHandlers.Contains(handler))
			{
				mHandlers.Add(handler);
				// A new handler receives the current level at once; registering the same handler
				// again is ignored.
				handler.OnOptionChanged(optionLevel);
			}
		}
		
		public void UnregisterHandler(IPerfHandler handler)
		{
			if (mHandlers.Contains(handler))
			{
				mHandlers.Remove(handler);
			}
		}
		
		private void NotifyOptionLevel()
		{
			// Handlers are copied into a fresh set so that null entries are dropped.
			var newHandlers = new HashSet<IPerfHandler>();
			foreach (var handler in mHandlers)
			{
				if (handler == null)
				{
					continue;
				}
				handler.OnOptionChanged(optionLevel);
				newHandlers.Add(handler);
			}
			mHandlers = newHandlers;
		}
		
		public void Load()
		{
			var data = string.Empty;
			// With no stored key the level stays at 0.
			if (!PlayerPrefs.HasKey(KEY))
			{
				return;
			}

			data = PlayerPrefs.GetString(KEY);
			var dictData = Json.Deserialize (data) as Dictionary<string, object>;

			if (dictData == null)
			{
				return;
			}
			int level = 0;
			// The level is applied only when "optionLevel" parses as an int; it goes through the
			// setter.
			if (MiniJSON.Util.ParseInt(dictData, "optionLevel", ref level))
			{
				optionLevel = level;
			}
		}
		
		public void Save()
		{
			var dic = new Dictionary<string, object>();
			
			dic.Add("optionLevel", optionLevel);
			PlayerPrefs.SetString(KEY, Json.Serialize(dic));
		}
	}

///////////////////////////////////////////////////////////////
//
//  Class PerfParticleSystem
//
///////////////////////////////////////////////////////////////

	[ExecuteInEditMode]
	public class PerfParticleSystem : MonoBehaviour, IPerfHandler
	{
		[System.Serializable]
		public class Option
		{
			public ParticleSystem particleSystem;
			public int minLevel;
			/// <summary>
			/// With the defaults, a new option is active for levels 0 through 100.
			/// </summary>
			public int maxLevel = 100;
		}
		
		public List<Option> options = new List<Option>();
		public bool noChangeInPlaying;
		private ParticleSystem mParticleSystem;
		private bool mPendingChange;
		
		private void Awake()
		{
			// This cached system drives the playing and alive checks in Update and
			// OnOptionChanged.
			mParticleSystem = particleSystem;
			if (Application.isPlaying && PerfManager.instance)
			{
				PerfManager.instance.RegisterHandler(this);
			}
			if (!Application.isPlaying && options.Count == 0)
			{
				// The true argument includes inactive children. Each found system gets the default
				// 0–100 range.
				var systems = GetComponentsInChildren<ParticleSystem>(true);
				foreach (var system in systems)
				{
					var opt = new Option();
					opt.particleSystem = system;
					options.Add(opt);
				}
			}
		}
		
		private void OnDestroy()
		{
			if (Application.isPlaying && PerfManager.instance)
			{
				PerfManager.instance.UnregisterHandler(this);
			}
		}
		
		private void Update()
		{
			// A deferred change is applied once the main system has stopped and has no live
			// particles. It uses the current level, not the level that was deferred.
			if (mPendingChange && !mParticleSystem.isPlaying && !mParticleSystem.IsAlive(true))
			{
				mPendingChange = false;
				OnOptionChanged(PerfManager.instance.optionLevel);
			}
		}

		public void OnOptionChanged(int level)
		{	
			if (noChangeInPlaying)
			{
				if (mParticleSystem.isPlaying || mParticleSystem.IsAlive(true))
				{
					mPendingChange = true;
					return;
				}
			}
			mPendingChange = false;
			foreach (var option in options)
			{
				if (!option.particleSystem)
				{
					continue;
				}
				// Both bounds are inclusive: with minLevel 1 and maxLevel 2, level 0 is off,
				// levels 1 and 2 are on, and level 3 is off.
				var isActive = option.minLevel <= level && option.maxLevel >= level;
				// Systems already in the wanted state are left alone, so they are not restarted.
				if (isActive == option.particleSystem.gameObject.activeSelf)
				{
					continue;
				}
				
				option.particleSystem.gameObject.SetActive(isActive);
				// A newly enabled system is started along with its children so it joins an effect
				// that is already playing.
				if (isActive && mParticleSystem.isPlaying)
				{
					option.particleSystem.Play(true);
				}
			}
		}
	}
}
