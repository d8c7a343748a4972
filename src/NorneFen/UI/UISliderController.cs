/*
 * Maps the slider's 0..1 value into valueRange, snapping to steps when numberOfSteps exceeds 1. On
 * each change it updates the label and may hide a sliced foreground sprite.
 */
using UnityEngine;
using NorneFen;

namespace NorneFen.UI
{
	[RequireComponent(typeof(UISlider))]
	public class UISliderController : MonoBehaviour {
        public Vector2 valueRange = new Vector2(0.0f, 1.0f);
		public int numberOfSteps = 0;
		public UILabel labelValue;
        public string labelFormat = "N0";
        public bool hideOnSlicedSprite = true;

        UISlider mSlider;
        UISprite mForegroundSprite;

        public float value {
            get {
                if (numberOfSteps <= 1)
                    return Mathf.Lerp(valueRange.x, valueRange.y, mSlider.value);
                else
                    return Mathf.Lerp(valueRange.x, valueRange.y, Mathf.Round(mSlider.value * (numberOfSteps - 1)) / (numberOfSteps - 1));
            }
            // Takes a normalized 0..1 slider value, not a value in valueRange.
            set {
                mSlider.value = value;
            }
        }

        void Awake()
        {
            mSlider = GetComponent<UISlider>();
            mForegroundSprite = mSlider.foregroundWidget as UISprite;
            // The delegate is bound by name, so OnChangeValue must keep this exact name and stay
            // public.
            mSlider.onChange.Add(new EventDelegate(this, "OnChangeValue"));
        }

        public void OnChangeValue()
        {
            if (labelValue) {
                labelValue.text = value.ToString(labelFormat);
            }
            if (hideOnSlicedSprite && mForegroundSprite && mForegroundSprite.type == UISprite.Type.Sliced) {
                var s = mForegroundSprite.GetAtlasSprite();
                // Compares the fraction of width taken by the sprite borders with the mapped
                // value. Example: borders 10 + 10 on width 200 give 0.1, so a value of 0.05 hides
                // the sprite.
                if ((float)(s.borderLeft + s.borderRight) / (float)mForegroundSprite.width < value) {
                    mForegroundSprite.enabled = true;
                }
                else {
                    mForegroundSprite.enabled = false;
                }
            }
        }
	}
}
