/*
 * Sets the sibling UIAtlas's replacement to the atlas listed for LocalizationManager's current
 * language; LocalizationManager calls RefreshLanguage after each table load.
 */
using UnityEngine;

namespace NorneFen.UI
{
[RequireComponent(typeof(UIAtlas))]
public class UILocalizedAtlas : MonoBehaviour
{
	[System.Serializable]
	public class LocalAtlas {
		public SystemLanguage language;
		public UIAtlas atlas;
	}

	//--------------------------------------
	// Variable
	//--------------------------------------

	private UIAtlas mAtlas;

	public LocalAtlas[] localAtlas = new LocalAtlas[0];

	//--------------------------------------
	// Function
	//--------------------------------------

	public void RefreshLanguage () {
		SystemLanguage now_lang = LocalizationManager.instance.currentLanguage;
		mAtlas = GetComponent<UIAtlas>();
		if (!mAtlas)	{ return; }

		// Atlasを指定言語に合わせて差し替え
		foreach (LocalAtlas atlas in localAtlas) {
			// The first matching entry wins, and with no match the replacement set earlier is
			// kept.
			if (atlas.language == now_lang) {
				mAtlas.replacement = atlas.atlas;
				break;
			}
		}
	}
}

}
