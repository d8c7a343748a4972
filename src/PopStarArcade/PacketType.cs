/*
 * Game-specific packet codes where each result code follows its request by one, for example
 * UploadPurchaseStarResult is 102.
 */
namespace PopStarArcade {
public enum PacketType {
	// セルの購入
	UploadPurchaseStar = 101,
	UploadPurchaseStarResult,

	// アイテムの購入
	UploadPurchaseItem = 103,
	UploadPurchaseItemResult,

	// アイテムの使用
	UploadUseItem = 105,
	UploadUseItemResult,


	// ワールドランク取得
	RequestWorldRank = 601,
	RequestWorldRankResult,

	// ダイヤ数取得
	RequestDiamondCount = 603,
	RequestDiamondCountResult,
	
	// 課金方式取得
	RequestBillingType = 611,
	/// <summary>
	/// RequestBillingTypeResult therefore equals 612.
	/// </summary>
	RequestBillingTypeResult,
}
}
