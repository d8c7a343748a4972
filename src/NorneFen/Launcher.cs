/*
 * Each time the component is enabled, it spawns one copy of objectToLaunch from the object cache
 * under this object's parent and gives it this object's layer. It then calls the OnLuanched hook
 * and, by default, returns itself to the cache. OnDisable clears the launched flag so the next
 * enable launches again.
 */
using UnityEngine;

namespace NorneFen
{
	//--------------------------------------------------
	public class Launcher : MonoBehaviour
	{
		public Toggler toggler;
		public GameObject objectToLaunch;
		
		public bool destroyAfterLaunch = true;
		
		private bool mLaunched = false;
		
		//--------------------------------------------------
		protected virtual void OnLuanched (GameObject launched)
		{
		}
		
		//--------------------------------------------------
		protected virtual void Launch()
		{
			// If the object is inactive in the hierarchy or there is nothing to launch, no copy is
			// made, but the self-return below still runs.
			if (gameObject.activeInHierarchy && objectToLaunch != null)
			{
				var copyObject = ManagerBase<ObjectCacheManager>.instance.Instantiate(objectToLaunch, transform.parent);
				NGUITools.SetLayer(copyObject, gameObject.layer);
				
				OnLuanched(copyObject);
			}
			if (destroyAfterLaunch == true) ManagerBase<ObjectCacheManager>.instance.Return(gameObject);
		}
		
		//--------------------------------------------------
		protected virtual void OnEnable()
		{
			if (mLaunched == true) return;
			Launch();
			mLaunched = true;
		}
		
		//--------------------------------------------------
		protected virtual void OnDisable()
		{
			mLaunched = false;
		}
	}
}
