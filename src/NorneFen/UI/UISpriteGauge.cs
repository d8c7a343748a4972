using UnityEngine;

namespace NorneFen.UI
{
	/// <summary>
	/// Shows a value from 0 to 1 as the filled part of the sprite on its object.
	/// </summary>
	[RequireComponent(typeof(UISprite))]
	public class UISpriteGauge : MonoBehaviour
	{
		public float value
		{
			get { return GetComponent<UISprite>().fillAmount; }
			set { GetComponent<UISprite>().fillAmount = Mathf.Clamp01(value); }
		}
	}
}
