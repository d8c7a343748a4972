using System;

namespace PopStarArcade {
/// <summary>
/// ゲームタイプ
/// </summary>
public enum GameType {
	Single,
	SNS,

	Max
};

/// <summary>
/// ゲームモード
/// </summary>
public enum GameMode {
	None,

	/// 通常
	Normal,
	/// 簡易版
	Simple,

	Max,
};

/// <summary>
/// アクションタイプ
/// </summary>
public enum GameActionType {
	Pop,
	Shuffle,
	
	Max
};

/// <summary>
/// セルの種別
/// </summary>
public enum GameCellType {
	None,
	
	/// <summary>
	/// Void and Empty are distinct cell kinds.
	/// </summary>
	Void,
	Empty,
	
	Blocked,
	Item,
	
	Star,
	Weather,
	
	Letter,
	
	Max
};

/// <summary>
/// セルのスタータス
/// </summary>
public enum GameCellStatus {
	Normal,
	
	Pop,
	Bonus,
	
	Max
};

/// <summary>
/// アイテムの種別
/// </summary>
public enum GameItemFunction {
	None,

	Undo,
	Shuffle,
	Hammer,
	Tilt,
	Refresh,
	Paint,

	Max
};
} // namespace PopStarArcade
