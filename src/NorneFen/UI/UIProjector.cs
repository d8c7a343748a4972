/*
 * Each frame, finds where mainObject appears in mainCamera's viewport and moves projectObject to
 * that same viewport point under projectionCamera, keeping projectObject's own z. With
 * showInScreen, the point is clamped to stay screenOffset inside the edges, and the widgets are
 * tinted colorOutScreen while clamped or behind the camera.
 */
using UnityEngine;

namespace NorneFen.UI
{
	public class UIProjector : MonoBehaviour
	{
		public Camera mainCamera;
		public Camera projectionCamera;
        public Transform mainObject;
        public Transform projectObject;
        public UIWidget[] widgets;
        public Color colorOutScreen = new Color(1, 1, 1, 0.5f);
        public bool showInScreen;
        public bool debug;
        public Vector2 screenOffset;

        Transform mMainTransform;
		Transform mProjectionTransform;

		void Update()
		{
            if (mainObject == null || projectObject == null)
                return;

			if (mMainTransform == null)
				mMainTransform = mainCamera.transform;
			if (mProjectionTransform == null)
				mProjectionTransform = projectionCamera.transform;

            Vector3 projectionPos = mainCamera.WorldToViewportPoint(mainObject.position);
			if (debug)
				Logger.Log("UIProjector : " + projectionPos.ToString());

			if (showInScreen)
            {
				bool hide = false;
				// Example: with offset (0.05, 0.05), x = 1.3 becomes 0.95 and the point counts as
				// hidden.
				if (projectionPos.x < screenOffset.x) 
				{
					hide = true;
					projectionPos.x = screenOffset.x;
				}
				else if (projectionPos.x > 1 - screenOffset.x) 
				{
					hide = true;
					projectionPos.x = 1 - screenOffset.x;
				}
				if (projectionPos.y < screenOffset.y)
                {
					hide = true;
					projectionPos.y = screenOffset.y;
				}
				else if (projectionPos.y > 1 - screenOffset.y)
                {
					hide = true;
					projectionPos.y = 1 - screenOffset.y;
				}
				// A negative z means the object is behind the camera, where viewport coordinates
				// come out mirrored. Flipping x and y puts the marker on the object's real side.
				// The earlier clamp range is symmetric, so the flipped values stay inside it.
				if (projectionPos.z < 0)
                {
					hide = true;
					projectionPos.x = 1 - projectionPos.x;
					projectionPos.y = 1 - projectionPos.y;
				}
                if (widgets != null)
                {
                    foreach (UIWidget w in widgets)
                    {
                        // Visible points set the widgets to white, not back to the color they had
                        // before.
                        w.color = hide ? colorOutScreen : Color.white;
                    }
                }
            }
            
            // The viewport z is used as the distance from projectionCamera, then replaced with the
            // object's existing z.
            Vector3 projectionPos2 = projectionCamera.ViewportToWorldPoint(projectionPos);
            projectionPos2.z = projectObject.position.z;
            projectObject.position = projectionPos2;
        }
    }
}
