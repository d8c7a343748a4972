/*
 * Shows a non-negative value as a sprite fill ratio and optional label, and when deltaPerSecond is
 * nonzero, shifts it each frame.
 */
using UnityEngine;

namespace NorneFen.UI
{
    public class UIGauge : MonoBehaviour
    {
        public UISprite sprite;
        public UILabel label;
        public bool labelCeilToInt;
        public string labelFormat = "N0";
        public float maxValue = 1f;
        public float deltaPerSecond;

        float mValue;
        public float value
        {
            get
            {
                return mValue;
            }
            set
            {
                // Only the lower bound is enforced; values above maxValue are kept.
                mValue = Mathf.Max(0f, value);
                Refresh();
            }
        }

        public void Refresh()
        {
            // Fill is the ratio to maxValue, e.g. value 0.5 with maxValue 2 gives 0.25.
            sprite.fillAmount = mValue / maxValue;
            if (label)
            {
                if (labelCeilToInt)
                    label.text = Mathf.CeilToInt(value).ToString(labelFormat);
                else
                    label.text = value.ToString(labelFormat);
            }
        }

        void Update()
        {
            if (deltaPerSecond != 0f)
            {
                // Goes through the setter, so a negative rate settles at zero and each frame
                // redraws.
                value += deltaPerSecond * Time.deltaTime;
            }
        }
    }
}
