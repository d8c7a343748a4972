/*
 * Sets the sibling UITexture's mainTexture to the texture listed for LocalizationManager's current
 * language, once at Start and on each RefreshLanguage call.
 */
using UnityEngine;

namespace NorneFen.UI
{
[RequireComponent (typeof(UITexture))]
public class UILocalizedTexture : MonoBehaviour
{
	[System.Serializable]
	public class LocalTexture {
		[SerializeField]
		public SystemLanguage	language;
		public Texture2D	texture;
	}

    //--------------------------------------
    // Variable

	private UITexture	mTexture;

	// 言語ごと差し替えTexture
    public LocalTexture[]	localTexture = new LocalTexture[0];

	//--------------------------------------
	// Function

	private void Awake () {
        mTexture = GetComponent<UITexture>();
	}

	// Refreshing here allows the label to be activated/deactivated before changing the localization's key.
	private void Start () {
		RefreshLanguage();
	}

	// 指定Textureを再読込する
	public void RefreshLanguage () {
		SystemLanguage now_lang = LocalizationManager.instance.currentLanguage;
        // The component is fetched again here so a call made before Awake still finds it.
        mTexture = GetComponent<UITexture>();
        if (!mTexture)	{ return; }

		// テクスチャを指定言語に合わせて差し替え
		foreach (LocalTexture t in localTexture) {
			// The first matching entry wins; with no match the current texture is kept.
			if (t.language == now_lang) {
				mTexture.mainTexture = t.texture;
				break;
			}
		}
	}
}

}
