using NorneFen;
using NorneFen.Util;
using UnityEngine;

namespace NorneFen.UI {
	/// <summary>
	/// Opens a copy of the dialog on Start and again on each re-enable after Start, at most once
	/// per enable cycle.
	/// </summary>
	public class UIDialogLauncher : MonoBehaviour {
		public UIDialogBase dialog;
		public bool destroyAfterLaunch = true;

		bool mLaunched;
		bool mStarted;

		void Start() {
			// The marks are set first, since a launch that returns this launcher to the cache
			// disables it, and OnDisable clears mLaunched for its next use.
			mLaunched = true;
			mStarted = true;
			Launch();
		}

		void Launch() {
			if (gameObject.activeInHierarchy && dialog) {
				UIDialogBase clone = Generic.OpenDialog<UIDialogBase>(dialog);
				// The clone takes this launcher's layer.
				NGUITools.SetLayer(clone.gameObject, gameObject.layer);
			}
			if (destroyAfterLaunch) {
				// With destroyAfterLaunch the launcher goes back to the object cache even when
				// nothing was opened.
				ManagerBase<ObjectCacheManager>.instance.Return(gameObject);
			}
		}
		
		void OnEnable() {
			// Before Start, OnEnable does nothing, so the first launch comes from Start alone.
			if (mLaunched || !mStarted) { return; }
			mLaunched = true;
			Launch();
		}
		
		void OnDisable() {
			mLaunched = false;
		}
	}
}
