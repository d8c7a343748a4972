/*
 * Preloads the listed templates into the ObjectCacheManager pool in its Awake, creating the
 * configured number of inactive clones for each entry (five by default). Entries without a
 * template are skipped, and nothing happens if no manager instance exists yet.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace NorneFen
{
	public class ObjectCachePreloader : MonoBehaviour
	{
		#region Children Class
		
		[System.Serializable]
		public class LoadEntry
		{
			public GameObject template;
			public int instances = 5;
		}

		#endregion
		#region Public Data Members

		public List<LoadEntry> objectsToLoad = new List<LoadEntry>();

		#endregion
		
		#region MonoBehaviour Functions		
		
		protected virtual void Awake()
		{
			if(ManagerBase<ObjectCacheManager>.instance == null)
			{
				return;
			}
			
			foreach(var loadEntry in objectsToLoad)
			{
				if(loadEntry.template != null)
				{
					ManagerBase<ObjectCacheManager>.instance.Preload(loadEntry.template, loadEntry.instances);
				}
			}
		}
		
		#endregion
	}
}
