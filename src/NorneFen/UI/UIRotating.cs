/*
 * Spins the object on local Z one full turn per rotationDuration, with the angle falling from 360
 * to 0.
 */
using UnityEngine;

namespace NorneFen.UI
{
    public class UIRotating : MonoBehaviour
    {
        public float rotationDuration = 2f;

        Transform mTransform;
		float mRotationTime = 0f;
		float mDegreeZ = 0f;

		void Start() {
			mTransform = transform;
		}

		void Update() {
			mRotationTime += Time.deltaTime;
			if (mRotationTime >= rotationDuration) {
				// Subtracting the duration rather than zeroing keeps leftover time. Example:
				// duration 2 and time 0.5 give 270 degrees.
				mRotationTime -= rotationDuration;
			}
			mDegreeZ = Mathf.Lerp(360, 0, mRotationTime/rotationDuration);
			mTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, mDegreeZ));

		}
	}
}
