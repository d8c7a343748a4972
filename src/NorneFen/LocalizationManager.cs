/*
 * Loads a key-to-text table for one language chosen from an inspector-configured list, and answers
 * text lookups for UI components. Setup picks the language, and the currentLanguage setter finds
 * the matching entry and calls Load. Load rebuilds the table and key list, then has each localized
 * atlas re-read currentLanguage. The selected index is the only record of the current language.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NorneFen
{

/// <summary>
/// Lets any instance be used directly as a condition, true when the reference is not null.
/// </summary>
public class Nullable
{
	// 暗黙的なboolのキャストを許容する
	public static implicit operator bool(Nullable o) { return o != null; }
}
}

namespace NorneFen
{

[AddComponentMenu("NorneFen/Localization")]
public class LocalizationManager : ManagerBase<LocalizationManager>
{
	[System.Serializable]
	public class Language {
		public TextAsset textAsset;
		public SystemLanguage language = SystemLanguage.English;
	}

	//--------------------------------------
	// Variable
	//--------------------------------------

	public SystemLanguage startingLanguage = SystemLanguage.English;
	public Language[] languages = new Language[0];
	public UI.UILocalizedAtlas[] atlases = new UI.UILocalizedAtlas[0];

	protected bool mForceUpdate = false;
	protected int mSelectedIndex = -1;
	protected Dictionary<string, string> mDictionary = new Dictionary<string, string>();
	protected List<string> mKeys = new List<string>();
	protected SystemLanguage mSystemLanguage = SystemLanguage.Unknown;

	//--------------------------------------
	// Property
	//--------------------------------------

	public static LocalizationManager instance	{ get {
		// currentLanguage stays Unknown until an entry has been selected, so an access before
		// Awake has run does the setup here.
		LocalizationManager m = ManagerBase<LocalizationManager>.instance;

		// インスタンスの生成順序の都合でAwakeが動いていない場合はここで初期化
		if (m.currentLanguage == SystemLanguage.Unknown)	{ m.Setup(); }

		return m;
	} }

	public static SystemLanguage systemLanguage { get {
		// Always reports Chinese, so Setup first tries an entry for Chinese.
		return SystemLanguage.Chinese;
	} }

	// 指定言語のアセット
	public TextAsset textAsset { get {
		if (languages.Length != 0 && mSelectedIndex >= 0 && mSelectedIndex < languages.Length)  {
			return languages[mSelectedIndex].textAsset;
		}
		return null;
	} }

	public string[] keys { get { return mKeys.ToArray(); } }

	// 現在の言語
	public SystemLanguage currentLanguage {
		get {
			if (languages.Length != 0 && mSelectedIndex >= 0 && mSelectedIndex < languages.Length) {
				return languages[mSelectedIndex].language;
			}
			return SystemLanguage.Unknown;
		}
		set {
			// Assigning the same language is ignored unless Refresh set mForceUpdate; a language
			// with no entry in languages leaves the selection and the loaded table as they were.
			if (currentLanguage == value && !mForceUpdate)	{ return; }
			mForceUpdate = false;

			if (value != (SystemLanguage) SystemLanguage.Unknown && languages != null) {
				for (int i = 0, lim = languages.Length; i < lim; i++) {
					if (languages[i].language != value) { continue; }

					Logger.Log("LocalizationManager.currentLanguage : changed lauguage to '" + value.ToString() + "'");
					// The index is stored before Load so the atlases refreshed inside Load read
					// the new language.
					mSelectedIndex = i;

					// 現在の言語で定義から一致する言語のアセットをロードする
					Load(languages[i].textAsset);
					break;
				}
			}
		}
	}

	//--------------------------------------
	// Public Function
	//--------------------------------------

	protected override void Awake() {
		base.Awake();
		Setup();
	}

	/// <summary>
	/// Falls back in three steps. Take languages listing English and Japanese, with
	/// startingLanguage Japanese: the Chinese attempt finds nothing and leaves Unknown, and the
	/// startingLanguage attempt then selects Japanese. The first entry is only used when that also
	/// fails.
	/// </summary>
	public void Setup() {
		// システム言語を設定
		mSystemLanguage = systemLanguage;
		Logger.Log("LocalizationManager.Awake() : System Language '" + mSystemLanguage.ToString() + "'");

		// とりあえず相応しい言語を設定
		currentLanguage = mSystemLanguage;

		// 登録されていない言語の場合は変更しない
		if (currentLanguage != mSystemLanguage) {
			// だがとりあえず指定する
			currentLanguage = startingLanguage;
		}

		// 登録されていない言語の時のために何かしら初期化しておく
		if (currentLanguage == SystemLanguage.Unknown && languages != null && languages.Length > 0) {
			currentLanguage = languages[0].language;
		}
	}

	//--------------------------------------
	// Function
	//--------------------------------------

	// ローカライズファイルの読み込み
	private void Load (TextAsset asset) {
		mDictionary.Clear();
		mKeys.Clear();

		if (asset == null)	{ return; }

		ByteReader reader = new ByteReader(asset);
		// The reader's dictionary replaces the cleared one, and mKeys is then refilled from its
		// keys.
		mDictionary = reader.ReadDictionary();

		foreach (string key in mDictionary.Keys) {
			mKeys.Add(key);
		}

		// ローカライズされたAtlas
		foreach (var atlas in atlases) {
			atlas.RefreshLanguage();
		}
	}

	// 指定キーに該当するテキストを取得する。現在の言語で未定義なら種別に応じてデフォルト言語のヒットするか、英語になる
	public string Get (string key) { return Get(key, true); }

	/// <summary>
	/// Missing keys give the key itself by default: Get("TITLE") returns "TITLE", while
	/// Get("TITLE", false) returns an empty string.
	/// </summary>
	public string Get(string key, bool preserve) {
		string t;
		if (mDictionary.TryGetValue(key, out t))	return t;

		// 見つからない時はキーを返す
		return preserve ? key : string.Empty;
	}

	public void Refresh() {
		// The flag stays set after this direct reload, so the next assignment to currentLanguage
		// reloads even when the language is unchanged.
		mForceUpdate = true;
		Load(textAsset);
	}
}
}
