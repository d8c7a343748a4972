namespace NorneFen.GDK {
	/// <summary>
	/// キャラクタのデフォルトアクション
	/// </summary>
	public enum TestActionDefault {
		/// <summary>
		/// Move is pinned to 0 so it is the default action.
		/// </summary>
		Move = 0,
		Attack,
	}

	/// <summary>
	/// 装備スロット
	/// </summary>
	public enum TestEquipSlot {
		/// <summary>
		/// Implicit values start at 0: LeftHand 0, RightHand 1, Armor 2.
		/// </summary>
		LeftHand,
		RightHand,
		Armor,
	}

	/// <summary>
	/// オプション
	/// </summary>
	public enum TestOption {
		Damage,
		Defense,
	}

	/// <summary>
	/// 能力値
	/// </summary>
	public enum TestStat {
		STR, // 筋力
		DEX, // 器用
		INT, // 知力
	}
}
