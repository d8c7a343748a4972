using UnityEngine;

namespace NorneFen.UI
{
	/// <summary>
	/// Shows page number value as the sprite of that page (the first or last page outside the range).
	/// </summary>
	[RequireComponent(typeof(UISprite))]
	public class UISpritePages : MonoBehaviour
	{
		public string[] spriteNames = new string[0];

		private int mValue;

		public int value
		{
			get { return mValue; }
			set
			{
				mValue = value;
				if(spriteNames.Length > 0) GetComponent<UISprite>().spriteName = spriteNames[Mathf.Clamp(mValue, 0, spriteNames.Length - 1)];
			}
		}
	}
}
