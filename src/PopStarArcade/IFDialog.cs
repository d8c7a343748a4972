namespace PopStarArcade {
public enum CommonDialogType {
	Quit,
	
	Max
};

/// <summary>
/// Max counts dialog types; new types go before it.
/// </summary>
public enum DialogType {
	/// コモンダイアログ
	Common,
	/// アクションリスト
	ActionList,
	/// インフォメーション
	Loading,
	/// 終了
	Quit,
	/// 排他的インフォメーション
	Waiting,

	/// アイテム購入
	PurchaseItem,
	/// コイン購入
	PurchaseCoin,
	/// アイテム使用
	UseItem,

	/// ステージ結果
	StageResult,
	/// リザレクション
	Resurrection,
	/// ゲーム結果
	GameResult,
	/// 自慢フレンド一覧
	Boast,

	/// オプション
	Option,

	/// メール受信通知
	NewMail,
	/// メール
	ReadMail,

	/// お知らせ一覧
	NoticeList,
	/// お知らせコンテンツ
	NoticeContent,

	/// 終了
	ExitGame,

	/// 招待
	Invitation,

	Max
};
}
