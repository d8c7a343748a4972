using UnityEngine;

namespace NorneFen
{
	[ExecuteInEditMode]
	[RequireComponent(typeof(Camera))]
	public class AspectRatio : MonoBehaviour {
		protected Camera mCamera;
		public float aspectRatio;
		// Use this for initialization
		void Start()
		{
			mCamera = camera;
			// Replaces any Inspector value with the camera's current ratio.
			aspectRatio = mCamera.aspect;
		}
	
		// Update is called once per frame
		void Update()
		{
			// The stored ratio is applied only outside play mode.
			if (Application.isPlaying)
			{
				return;
			}

			mCamera.aspect = aspectRatio;
		}
	}
}
