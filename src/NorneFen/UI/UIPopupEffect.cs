using UnityEngine;
using NorneFen;
using NorneFen.Util;

namespace NorneFen.UI
{
    [RequireComponent(typeof(UIWidget))]
	public class UIPopupEffect : TweenTransform {
        public float		duration = 1.0f;
        public UILabel		label;
        public UIFont[]	    fonts;
        public Color		startColor = Color.white;
        public Color		endColor = new Color(1f, 1f, 1f, 0);
        public AnimationCurve colorCurve = new AnimationCurve(new Keyframe(0, 0, 0, 1), new Keyframe(1, 1, 1, 0));
        public Vector3	    endScale = new Vector3(2, 2, 2);

        private float       mRemain;
        private Vector3     mStartScale;

		protected UIWidget[] mWidgets;

		protected override void Start() {
			mWidgets = GetComponents<UIWidget>();

            // The inspector duration is overwritten by the tween's transitionTime, which keeps the
            // fade and the transform tween the same length.
            duration = transitionTime;
            mRemain = duration;
		 
			base.Start();
			Begin(true);
		}

		protected override void Update() {
			base.Update();

			// Clamped at 0 so the curve input never goes below 0.
			mRemain = Mathf.Max(0, mRemain - Time.deltaTime);

            // The ratio runs from 1 down to 0. Since colorCurve goes from 0 to 1, the color moves
            // from startColor toward endColor.
            float value = colorCurve.Evaluate(mRemain / duration);
            Color curColor = Color.Lerp(endColor, startColor, value);

            foreach (var widget in mWidgets)
            {
				widget.color = curColor;
			}

            // The tween switches itself off when it ends, which would stop this Update as well.
            if (mRemain <= 0 || !enabled)
            {
                // When the time is used up, the object goes back to the cache pool instead of
                // being destroyed, and is reset for its next use.
                ManagerBase<ObjectCacheManager>.instance.Return(this.gameObject);
                mRemain = duration;
                Begin(true);
            }
		}

        public void SetText(string text, int font)
        {
            if (!label) return;
            label.text = text;
            if (fonts != null)
            {
                // An index past the end falls back to the last font. A negative index is not
                // clamped.
                font = Mathf.Min(fonts.Length - 1, font);
                label.bitmapFont = fonts[font];
            }
        }
    }
}
