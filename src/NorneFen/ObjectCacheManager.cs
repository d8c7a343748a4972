/*
 * Pools GameObject clones for each template. Instantiate reuses a resting clone of the same
 * template when one exists and creates a new one otherwise. Return deactivates the clone and
 * parents it under this manager so it can be reused. Three dictionaries share the bookkeeping:
 * clones in use mapped to their template, resting clones mapped to their template, and each
 * template's set of resting clones. Preload fills that set ahead of time. With useCache off,
 * instantiation and returns bypass the pool and Preload does nothing.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NorneFen.Util;

namespace NorneFen
{
	public class ObjectCacheManager : ManagerBase<ObjectCacheManager>
	{
		#region Children Class

		protected class Cache
		{
			/// <summary>
			/// Inactive clones of one template that are waiting to be handed out; each one is also
			/// a key in mObjectsInCache.
			/// </summary>
			public HashSet<GameObject> readyObjects = new HashSet<GameObject>();
		}

		#endregion
		#region Public Data Members

		public bool useCache = true;

		#endregion

		#region Protected Data Members

		protected Transform mTransform;

		// currently used cloned objects
		protected Dictionary<GameObject, GameObject> mObjectsInUse = new Dictionary<GameObject, GameObject>();

		// resting instances that are freed
		protected Dictionary<GameObject, GameObject> mObjectsInCache = new Dictionary<GameObject, GameObject>();

		// total cache of readying prefabs
		protected Dictionary<GameObject, Cache> mObjectsCache = new Dictionary<GameObject, Cache>();

		#endregion

		#region Public Functions

		#region MonoBehaviour Functions

		protected override void Awake()
		{
			// Parent for resting clones, used by both Preload and Return.
			mTransform = transform;
			
			base.Awake();
		}

		/// <summary>
		/// Runs after a scene load. Clones still in use are forgotten rather than destroyed, so
		/// returning one later destroys it.
		/// </summary>
		protected virtual void OnLevelWasLoaded()
		{
			Clear();
		}

		#endregion

		#region Others

		public bool IsCachedObject(GameObject go)
		{
			return mObjectsInUse.ContainsKey(go);
		}

			#region Instantiate by Component

		public T Instantiate<T>(T template) where T : Component
		{
			return Instantiate(template.gameObject, null, true).GetComponent<T>();
		}

		public T Instantiate<T>(T template, Transform parent) where T : Component
		{
			return Instantiate(template.gameObject, parent, true).GetComponent<T>();
		}

		public T Instantiate<T>(T template, Transform parent, bool attachToParent) where T : Component
		{
			return Instantiate(template.gameObject, parent, attachToParent).GetComponent<T>();
		}

			#endregion

			#region Instantiate by GameObject

		public GameObject Instantiate(GameObject template)
		{
			return Instantiate(template, null, true);
		}

		public GameObject Instantiate(GameObject template, Transform parent)
		{
			return Instantiate(template, parent, true);
		}

		public GameObject Instantiate(GameObject template, Transform parent, bool attachToParent)
		{
			if(useCache == false)
			{
				return Util.Generic.Instantiate(template, parent, attachToParent);
			}

			Cache cache;
			if(mObjectsCache.TryGetValue(template, out cache) == false)
			{
				cache = new Cache();
				mObjectsCache.Add(template, cache);
			}

			GameObject clone = null;
			if( cache.readyObjects.Count > 0 )
			{
				// Takes whichever clone the set enumerates first; the order among resting clones
				// carries no meaning.
				HashSet<GameObject>.Enumerator it = cache.readyObjects.GetEnumerator();
				it.MoveNext();
				clone = it.Current;
				cache.readyObjects.Remove(clone);
				mObjectsInCache.Remove(clone);
				
				Util.Generic.PostInstantiate(clone, template, parent, attachToParent);
				
				// Activation is copied only when the template is active; an inactive template
				// leaves the reused clone inactive, as Return left it.
				if(template.activeSelf == true)
				{
					clone.SetActive(template.activeSelf);
				}
			}
			else
			{
				clone = Util.Generic.Instantiate(template, parent, attachToParent);
			}
			
			// Records the template so that Return can put the clone back into the right pool.
			mObjectsInUse.Add(clone, template);
			return clone;
		}

		#endregion

		#region Return

		// 일정 시간 지난 후에 Return 시킨다.
		public void Return(GameObject clone, float delay)
		{
			// The clone stays in use during the delay, so a Clear in the meantime makes the later
			// Return destroy it.
			StartCoroutine(ProcessReturn(clone, delay));
		}
		
		IEnumerator ProcessReturn(GameObject clone, float delay)
		{
			yield return (new WaitForSeconds(delay));
			Return(clone);
		}

		#endregion Return

		#region Preload

		// 초기화 단계에서 미리 Preload를 통하여 제 역할을 수행한다. (로딩 시간을 줄이는 역할)
		public void Preload(GameObject template, int instances)
		{
			// Preloading does nothing when caching is off, so Instantiate creates fresh objects
			// each time.
			if(useCache == false)
			{
				return;
			}
			
			Cache cache;
			if(mObjectsCache.TryGetValue(template, out cache) == false)
			{
				cache = new Cache();
				mObjectsCache.Add(template, cache);
			}
			
			for(int i = 0 ; i < instances ; i++)
			{
				// Preloaded clones are parented under this manager and deactivated, which matches
				// the state of returned clones.
				GameObject clone = Util.Generic.Instantiate(template, mTransform, true);
				
				clone.SetActive(false);
				cache.readyObjects.Add(clone);
				mObjectsInCache.Add(clone, template);
			}
		}

		#endregion Preload

		#region Return

		public void Return(GameObject clone)
		{
			if(useCache == false)
			{
				GameObject.Destroy(clone);
				return;
			}

			// Returning a clone that is already resting is ignored, so it never enters the pool
			// twice.
			if(mObjectsInCache.ContainsKey(clone) == true)
			{
				return;
			}
			
			GameObject template;
			if(mObjectsInUse.TryGetValue(clone, out template) == false)
			{
				// If it doesn't have a template originally, Remove it from memory when return it.
				GameObject.Destroy(clone);
				return;
			}
			
			Cache cache;
			if(mObjectsCache.TryGetValue(template, out cache) == false)
			{
				Logger.LogException(new Exception("ObjectCacheManager.Return() exception : cache must exist for template '"+template.name+"' !!!"));
			}

			mObjectsInUse.Remove(clone);
			cache.readyObjects.Add(clone);
			mObjectsInCache.Add(clone, template);			

			// Stops any iTween animations on the clone before it is deactivated and re-parented,
			// so a reused clone starts without leftover tweens.
			iTween.Stop(clone.gameObject);
			
			clone.SetActive(false);
			clone.transform.parent = mTransform;
		}

		#endregion Return

		#region Clear

		public void Clear()
		{
			// Only resting clones are destroyed here; clones in use stay in the scene but are no
			// longer tracked.
			foreach(KeyValuePair<GameObject, GameObject> pair in mObjectsInCache)
			{
				GameObject.Destroy(pair.Key);
			}
			
			mObjectsCache.Clear();
			mObjectsInUse.Clear();
			mObjectsInCache.Clear();
		}

		#endregion Clear

		#endregion Others

		#endregion
	}
}
