/*
 * Builds a toggle on top of UIButtonColor: each click flips isPushed, and the setter recolors at
 * once to pushColor or defaultColor. Hover tweens to the hover color and, on exit, back to the
 * push or default color. A button that is disabled when enabled shows disabledColor straight away.
 */
using UnityEngine;
using NorneFen;
using NorneFen.UI;
using NorneFen.Util;

namespace NorneFen.UI
{
    [AddComponentMenu("NorneFen/UI/PushButton")]
    public class UIPushButton : UIButtonColor
    {
        protected bool mIsPushed = false;
        public Color pushColor = Color.red;

        public bool isPushed
        {
            get
            {
                return mIsPushed;
            }
            set
            {
                mIsPushed = value;
                // Always passes true for shouldBeEnabled, so setting isPushed on a disabled button
                // shows the enabled colors.
                UpdateColor(true, true);
            }
        }

        protected override void OnEnable()
        {
            if (isEnabled)
            {
                base.OnEnable();
            }
            else  
            {
                UpdateColor(false, true);
            }
        }

        protected override void OnHover(bool isOver)
        {
            // Checks both the button's isEnabled state and the component's enabled flag.
            if (!isEnabled || !enabled) return;
            TweenColor.Begin(tweenTarget, duration, isOver ? hover : ((isPushed) ? pushColor : defaultColor));
        }

        protected override void OnPress(bool isPressed)
        {
            if (isEnabled)
            {
                base.OnPress(isPressed);
            }
        }

        /// <summary>
        /// Declared without override, so it is reached as a UI event message.
        /// </summary>
        protected virtual void OnClick()
        {
            isPushed = !isPushed;
        }

        /// <summary>
        /// When not immediate, the color animates over a fixed 0.15 seconds. Does nothing if
        /// tweenTarget is unset.
        /// </summary>
        public void UpdateColor(bool shouldBeEnabled, bool immediate)
        {
            if (tweenTarget)
            {
                Color c = shouldBeEnabled
                    ? (isPushed ? pushColor : defaultColor)
                    : disabledColor;

                TweenColor tc = TweenColor.Begin(tweenTarget, 0.15f, c);

                // Applying the color and turning the tween off right after Begin makes the change
                // immediate instead of animated.
                if (immediate)
                {
                    tc.value = c;
                    tc.enabled = false;
                }
            }
        }
    }
}
