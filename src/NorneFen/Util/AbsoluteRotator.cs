/*
 * Sets this object's world rotation each frame: it either copies a rotator transform or, when none
 * is set, holds the rotation steady against its parent's turning.
 */
using UnityEngine;

namespace NorneFen.Util
{
	//--------------------------------------------------
	public class AbsoluteRotator : MonoBehaviour
	{
		public Transform rotator;
		
		private Transform mTransform;
		private Quaternion mParentRotation;
		
		//--------------------------------------------------
		void Start()
		{
			mTransform = transform;
			if (!rotator)
			{
				// With no rotator and no parent there is nothing to follow or counter, so the
				// component disables itself.
				if (!mTransform.parent) { enabled = false; return; }
				mParentRotation = mTransform.parent.rotation;
			}
		}
		
		//--------------------------------------------------
		void LateUpdate()
		{
			if (rotator)
			{
				mTransform.rotation = rotator.rotation;
				return;
			}
			
			Quaternion parentRotation = mTransform.parent.rotation;
			// The old parent rotation times the inverse of the new one cancels the turn the parent
			// has passed down since the last frame.
			mTransform.rotation  = (mParentRotation * Quaternion.Inverse(parentRotation)) * mTransform.rotation;
			mParentRotation = parentRotation;
			
		}
	}
}
