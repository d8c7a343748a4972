using UnityEngine;

namespace NorneFen.UI
{
	/// <summary>
	/// Keeps the camera's view manualHeight UI units high whatever the screen height: the
	/// orthographic size follows the screen.
	/// </summary>
	[RequireComponent(typeof(Camera))]
	public class UICameraScaler : MonoBehaviour
	{
		public int manualHeight = 720;

		private int mScreenHeight;

		void Update()
		{
			Align(false);
		}

		/// <summary>
		/// Unless forced, the camera is set again only when the screen height changed.
		/// </summary>
		public void Align(bool force)
		{
			if(!force && mScreenHeight == Screen.height) return;
			mScreenHeight = Screen.height;
			GetComponent<Camera>().orthographicSize = (float)manualHeight / Screen.height;
		}
	}
}
