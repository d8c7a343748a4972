/*
 * Awake records the panel's starting local position and base clip region, and disables the
 * component if either marker is missing. Refresh puts those back and then fits the clip region to
 * the two markers. Update calls Refresh only when a marker's local position changes, so moving
 * only a marker's parent does not trigger it.
 */
using UnityEngine;
using NorneFen;
using NorneFen.Util;

namespace NorneFen.UI
{
    // clipping/unclipping panel to make clip region be located between topLeft ~ bottomRight
    [RequireComponent(typeof(UIPanel))]
    public class UIPanelViewport : MonoBehaviour
    {
        public Transform topLeft;
        public Transform bottomRight;

        private UIPanel mPanel;
        private Transform mTransform;

        private Vector3 mTopLeftPosition;
        private Vector3 mBottomRightPosition;

        private Vector3 mTopLeftLocalPosition;
        private Vector3 mBottomRightLocalPosition;

        private Vector3 mOriginPosition;
        private Vector4 mOriginClipping;

        void Awake()
        {
	        mPanel = GetComponent<UIPanel>();
	        mTransform = transform;
	        mOriginPosition = mTransform.localPosition;
	        mOriginClipping = mPanel.baseClipRegion;
	        if (!topLeft || !bottomRight)
	        {
		        enabled = false;
		        return;
	        }

	        Refresh();
        }
        
        void Update()
        {
	        if (mTopLeftLocalPosition == topLeft.localPosition && mBottomRightLocalPosition == bottomRight.localPosition)
		        return;
	        Refresh();
        }
       
        private void Refresh()
        {
	        // Restoring position and clipping first makes InverseTransformPoint measure against
	        // the panel's original placement, not the result of the last refresh.
	        mTransform.localPosition = mOriginPosition;
	        mPanel.baseClipRegion = mOriginClipping;
	        mPanel.clipOffset = Vector2.zero;
	
	        mTopLeftLocalPosition = topLeft.localPosition;
	        mBottomRightLocalPosition = bottomRight.localPosition;
	
	        mTopLeftPosition = topLeft.position;
	        mBottomRightPosition = bottomRight.position;
	
	        var panelTopLeftPosition = mTransform.InverseTransformPoint(mTopLeftPosition);
	        var panelBottomRightPosition = mTransform.InverseTransformPoint(mBottomRightPosition);
	
	        var clipCenter = (Vector2)mTransform.InverseTransformPoint((mTopLeftPosition + mBottomRightPosition) / 2f);
	        // clipSize is topLeft minus bottomRight, so x is negative when topLeft lies to the
	        // left of bottomRight.
	        var clipSize = (Vector2)(panelTopLeftPosition - panelBottomRightPosition);
	
	        // Example: markers at panel-local (-100, 50) and (100, -50) give center (0, 0) and
	        // clipSize (-200, 100), so the region is (0, 0, 200, 100). Swapped markers give
	        // negative sizes.
	        mPanel.baseClipRegion = new Vector4(clipCenter.x, clipCenter.y, -clipSize.x, clipSize.y);
        }
       
    }
}
