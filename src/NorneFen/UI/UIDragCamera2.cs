/*
 * Forwards press, drag and scroll input on this object to a draggable camera, which is looked up
 * among the parents if not assigned, and on release tells an optional external grid that scrolling
 * has ended.
 */
using UnityEngine;

namespace NorneFen.UI
{
	[AddComponentMenu("NorneFen/UI/Drag Camera2")]
	[ExecuteInEditMode]
	public class UIDragCamera2 : MonoBehaviour
	{
		public UIDraggableCamera2 draggableCamera;

		public UIGrid externalGrid;

		[SerializeField][HideInInspector]
		private Component target;

		void Awake ()
		{
			if (draggableCamera == null)
			{
				draggableCamera = NGUITools.FindInParents<UIDraggableCamera2>(gameObject);
			}
		}

		void OnPress (bool isPressed)
		{
			if (enabled && NGUITools.GetActive(gameObject) && draggableCamera != null)
			{
				draggableCamera.Press(isPressed);
			}

			// Runs on every release, even with no camera or a disabled component, because the grid
			// check skips the enabled and active tests above.
			if (!isPressed && externalGrid) {
				externalGrid.OnScrollEnd(null);
			}
		}

		void OnDrag (Vector2 delta)
		{
			if (enabled && NGUITools.GetActive(gameObject) && draggableCamera != null)
			{
				draggableCamera.Drag(delta);
			}
		}

		void OnScroll (float delta)
		{
			if (enabled && NGUITools.GetActive(gameObject) && draggableCamera != null)
			{
				draggableCamera.Scroll(delta);
			}
		}
	}
}
