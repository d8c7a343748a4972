using UnityEngine;

namespace NorneFen.UI
{
	public class UIFramesPerSecond : MonoBehaviour
	{
		public float updateInterval = 0.5f;
		
		public string format = "N0";
		
		public bool showReleaseBuild = false;
		
		private float mAccum = 0; // FPS accumulated over the interval
		private int mFrames = 0; // Frames drawn over the interval
		private float mTimeLeft; // Left time for current interval
		private UILabel mFPSLabel;

		void Start()
		{
			// Release builds hide the counter unless showReleaseBuild is set. Update repeats the
			// same check.
			if (!showReleaseBuild && !Debug.isDebugBuild)
			{
				gameObject.SetActive(false);
				return;
			}
			
			mFPSLabel = GetComponent<UILabel>();
			mTimeLeft = updateInterval;
		}

		void Update()
		{
			if (!showReleaseBuild && !Debug.isDebugBuild) return;
			// The counter needs a UILabel on the same object and does nothing without one.
			if (!mFPSLabel) return;

			mTimeLeft -= Time.deltaTime;
			// This averages per-frame FPS scaled by timeScale. Frames of 0.02s and 0.04s give (50
			// + 25) / 2 = 37.5. A paused game shows 0.
			mAccum += Time.timeScale / Time.deltaTime;
			++mFrames;

			// Interval ended - update GUI text and start new interval
			if (mTimeLeft < 0.0f)
			{
				mFPSLabel.text = "" + (mAccum / mFrames).ToString(format);
				mTimeLeft = updateInterval;
				mAccum = 0.0f;
				mFrames = 0;
			}
		}
	}
}
