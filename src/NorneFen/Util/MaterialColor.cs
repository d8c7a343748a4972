/*
 * Animates a named color property on this renderer's material from fromColor to toColor over
 * duration, shaped by animationCurve. Each enable restarts at fromColor. A non-looping run ends on
 * toColor and disables itself.
 */
using UnityEngine;

namespace NorneFen.Util
{
	//--------------------------------------------------
	public class MaterialColor : MonoBehaviour
	{
		public Color fromColor = Color.white;
		public Color toColor = Color.black;
		public AnimationCurve animationCurve = new AnimationCurve();
		public string materialColorName;
		
		public float duration = 1.0f;
		public bool loop;
		private float mElapsedTime;
		
		protected Material mMaterial;
		
		//--------------------------------------------------
		void Awake()
		{
			if (!renderer) { enabled = false; return; }
			mMaterial = renderer.material;
		}
		
		//--------------------------------------------------
		void OnEnable()
		{
			if (!renderer) { enabled = false; return; }
			mElapsedTime = 0.0f;
			mMaterial.SetColor(materialColorName, fromColor);
		}
		
		//--------------------------------------------------
		void Update()
		{
			if (!mMaterial) return;
			
			mElapsedTime += Time.deltaTime;
			if (mElapsedTime >= duration)
			{
				if (loop == true)
				{
					// Looping wraps the elapsed time: with duration 1 and 1.25 elapsed, it
					// continues at curve(0.25) without snapping to toColor.
					mElapsedTime = mElapsedTime % duration;
					mMaterial.SetColor(materialColorName, Color.Lerp(fromColor, toColor, animationCurve.Evaluate(mElapsedTime / duration)));
				}
				else
				{
					mMaterial.SetColor(materialColorName, toColor);
					enabled = false;
				}
			}
			else
			{
				// The curve input runs from 0 to 1 over the duration, and its output is the blend
				// factor between the two colors.
				mMaterial.SetColor(materialColorName, Color.Lerp(fromColor, toColor, animationCurve.Evaluate(mElapsedTime / duration)));
			}
		}
	}
	
}
