/*
 * Sets local scale to the sprite's pixel size times baseScale. Height goes to Y, or to Z when
 * useXZ is set, and the unused axis stays 1.
 */
using NorneFen;
using UnityEngine;

namespace NorneFen.UI
{
	public class UIScaleToSprite : MonoBehaviour
	{
        public Vector2 baseScale = new Vector2(1f, 1f);
        public UISprite sprite;
        public bool useXZ;

        protected Transform mTransform;
		protected Transform mSpriteTransform;
		
		void Awake()
		{
            mSpriteTransform = sprite ? sprite.transform : null;
            mTransform = transform;
        }

		void OnEnable()
		{
			RefreshScale();
		}
		
		public void RefreshScale()
        {
		    // Requires sprite to be assigned. Example: a 64×32 sprite with baseScale (0.5, 1) and
		    // useXZ gives (32, 1, 32).
		    Vector3 scale = new Vector3(sprite.width * baseScale.x,
                useXZ ? 1f : sprite.height * baseScale.y,
                    useXZ ? sprite.height * baseScale.y : 1f);

			mTransform.localScale = scale;
		}
	}
}
