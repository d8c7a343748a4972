namespace NorneFen.GDK {
/// <summary>
/// アイテムインスタンス管理
/// </summary>
public interface IItemManager {
	/// <summary>
	/// 登録
	/// </summary>
	void AddItemInstance(ItemInstance itemInstance);
	
	/// <summary>
	/// 破棄通知
	/// </summary>
	void RemoveItemInstance(ItemInstance itemInstance);

	/// <summary>
	/// キャラクタ情報検索
	/// </summary>
	ItemInstance FindItemInstance(string guid);
}
}
