using UnityEngine;

/// <summary>
/// The viewport is designed to be separated from NGUI and have it be controlled by its own camera.
/// This way you can have multiple NGUI cameras, each displaying the content it needs in its own viewport rectangle.
/// </summary>

[AddComponentMenu("NGUI/UI/Viewport Camera")]
[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;
	
	Camera mCam;

	void Start ()
	{
		mCam = camera;
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
            Vector3 remap = sourceCamera.WorldToScreenPoint(topLeft.position);
            Vector3 remap2 = sourceCamera.WorldToScreenPoint(bottomRight.position);
            
            // The rect origin is the bottom-right's y because screen y grows upward; width and
            // height are the anchor span divided by the screen size, so each lies in 0..1 when
            // both anchors are on screen.
            Rect rect = new Rect((float)remap.x / Screen.width, (float)remap2.y / Screen.height, (float)(remap2.x - remap.x) / Screen.width, (float)(remap.y - remap2.y) / Screen.height);
			
			// Scaling the orthographic size by the rect height keeps world units per pixel the
			// same as a full-screen camera of size fullSize.
			float size = fullSize * rect.height;

			// Assigning only on change avoids rewriting camera state every frame.
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}
