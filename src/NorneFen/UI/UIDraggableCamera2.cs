using System;
using UnityEngine;

namespace NorneFen.UI
{
	/// <summary>
	/// A draggable camera that can be paused, ignore input, scroll along one axis only, and be
	/// kept inside bounds that are given (ForceBounds) instead of taken from rootForBounds.
	/// </summary>
	public class UIDraggableCamera2 : UIDraggableCamera
	{
		public enum ScrollType
		{
			Both,
			Horizontal,
			Vertical,
		}

		public ScrollType scrollType = ScrollType.Both;

		[NonSerialized]
		public bool ignoreInput;
		[NonSerialized]
		public bool isPaused;

		public EventDelegates1<bool> onPress = new EventDelegates1<bool>();

		private bool	mUseForcedBounds;
		private Bounds	mForcedBounds;

		bool blocked { get { return ignoreInput || isPaused; } }

		/// <summary>
		/// The bounds are taken from rootForBounds again.
		/// </summary>
		public void UpdateBounds()
		{
			mUseForcedBounds = false;
		}

		public void ForceBounds(Bounds bounds)
		{
			mUseForcedBounds = true;
			mForcedBounds = bounds;
		}

		protected override Vector3 CalculateConstrainOffset()
		{
			if(!mUseForcedBounds) return base.CalculateConstrainOffset();
			return ConstrainOffset(mForcedBounds);
		}

		public override void Press(bool isPressed)
		{
			if(blocked) return;
			base.Press(isPressed);
			onPress.Invoke(isPressed);
		}

		public override void Drag(Vector2 delta)
		{
			if(blocked) return;
			if(scrollType == ScrollType.Horizontal) delta.y = 0f;
			else if(scrollType == ScrollType.Vertical) delta.x = 0f;
			base.Drag(delta);
		}

		public override void Scroll(float delta)
		{
			if(blocked) return;
			base.Scroll(delta);
		}
	}
}
