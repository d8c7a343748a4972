/*
 * Scrolls a renderer's main texture offset across scrollRangeX and scrollRangeY. Awake finds the
 * material and how long one pass takes, and Play, run on each enable, puts the offset at the
 * starting end of each range. Update then advances it, either from the shared clock when
 * useGlobalTime and loop are both set or by adding speed times frame time. Reaching a range end
 * either stops the animation or restarts it after loopDelay.
 */
using UnityEngine;

namespace NorneFen.FX
{
	public class UvAnimation : MonoBehaviour
	{
		public float scrollSpeedX = 1.0f;
		public float scrollSpeedY = 0.0f;
		public Vector2 scrollRangeX = new Vector2(0, 1);
		public Vector2 scrollRangeY = new Vector2(0, 1);
		public bool useGlobalTime = true;
		public bool loop = true;
		public float loopDelay = 0;
		public bool autoDestruct = false;
		
		protected Renderer mRenderer;
		protected Material mMaterial;
		protected float mDelayLeftTime = 0;
		protected float mDurationX;
		protected float mDurationY;
		protected float mDuration;
		
		private bool mActivated = false;
		public bool activated
		{
			get
			{
				return mActivated;
			}
		}
		
		protected virtual void Awake()
		{
			mRenderer = renderer;
			mMaterial = mRenderer != null ? mRenderer.material : null;
			if (mMaterial == null || mMaterial.mainTexture == null)
			{
				mActivated = false;
				return;
			}
			
			// Seconds for one pass are range length over absolute speed; range 0 to 1 at speed 0.5
			// takes 2 s, and loopDelay 1 makes mDuration a 3 s cycle.
			mDurationX = scrollSpeedX == 0 ? 0 : Mathf.Abs((scrollRangeX.x - scrollRangeX.y) / scrollSpeedX);
			mDurationY = scrollSpeedY == 0 ? 0 : Mathf.Abs((scrollRangeY.x - scrollRangeY.y) / scrollSpeedY);
			mDuration = Mathf.Max(mDurationX, mDurationY) + loopDelay;
		}
		
		protected virtual void OnEnable()
		{
			Play();
		}

		public void Play()
		{
			if (mMaterial == null || mMaterial.mainTexture == null)
			{
				mActivated = false;
				return;
			}
			
			mActivated = true;
			// Zero or positive speed starts from the range's x end, negative speed from its y end.
			mMaterial.mainTextureOffset = new Vector2(scrollSpeedX >= 0 ? scrollRangeX.x : scrollRangeX.y, scrollSpeedY >= 0 ? scrollRangeY.x : scrollRangeY.y);
		}

		private void Update()
		{
			if (mActivated == false)
				return;
			
			float deltaTime = Time.deltaTime;
			Vector2 offset = mMaterial.mainTextureOffset;
			
			// While a loop delay is pending the offset holds still; once it runs out the offset
			// jumps back to the starting end before this frame's advance.
			if (mDelayLeftTime > 0)
			{
				mDelayLeftTime -= deltaTime;
				if (mDelayLeftTime > 0)
					return;
				offset.x = scrollSpeedX >= 0 ? scrollRangeX.x : scrollRangeX.y;
				offset.y = scrollSpeedY >= 0 ? scrollRangeY.x : scrollRangeY.y;
			}
			
			if (useGlobalTime == true && loop == true)
			{
				// Taking the cycle position from Time.time keeps all such instances in step
				// whenever they were enabled; with the 3 s cycle above, time 7.5 gives 1.5, a
				// progress of 0.75 across X.
				float globalTime = Time.time % mDuration;
				if (scrollSpeedX > 0)
				{
					offset.x = Mathf.Lerp(scrollRangeX.x, scrollRangeX.y, Mathf.Clamp01(globalTime / mDurationX));
				}
				else if (scrollSpeedX < 0)
				{
					offset.x = Mathf.Lerp(scrollRangeX.x, scrollRangeX.y, 1 - Mathf.Clamp01(globalTime / mDurationX));
				}
				if (scrollSpeedY > 0)
				{
					offset.y = Mathf.Lerp(scrollRangeY.x, scrollRangeY.y, Mathf.Clamp01(globalTime / mDurationY));
				}
				else if (scrollSpeedY < 0)
				{
					offset.y = Mathf.Lerp(scrollRangeY.x, scrollRangeY.y, 1 - Mathf.Clamp01(globalTime / mDurationY));
				}
			}
			else
			{
				offset.x += scrollSpeedX * Time.deltaTime;
				offset.y += scrollSpeedY * Time.deltaTime;
			}
			
			// An axis clamped at a range end ends the pass: a non-looping animation deactivates, a
			// looping one waits loopDelay or restarts at once.
			bool needToLoop = false;
			if (offset.x < scrollRangeX.x)
			{
				offset.x = scrollRangeX.x;
				needToLoop = true;
			}
			else if (offset.x > scrollRangeX.y)
			{
				offset.x = scrollRangeX.y;
				needToLoop = true;
			}
			if (offset.y < scrollRangeY.x)
			{
				offset.y = scrollRangeY.x;
				needToLoop = true;
			}
			else if (offset.y > scrollRangeY.y)
			{
				offset.y = scrollRangeY.y;
				needToLoop = true;
			}
			if (needToLoop == true)
			{
				if (loop == false)
				{
					mActivated = false;
				}
				else
				{
					mDelayLeftTime = loopDelay;
					if (loopDelay <= 0)
					{
						offset.x = scrollSpeedX >= 0 ? scrollRangeX.x : scrollRangeX.y;
						offset.y = scrollSpeedY >= 0 ? scrollRangeY.x : scrollRangeY.y;
					}
				}
			}
			
			mMaterial.mainTextureOffset = offset;
		}
	}
}
