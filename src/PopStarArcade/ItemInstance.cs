using NorneFen;

namespace PopStarArcade {
	/// <summary>
	/// The player's stock of one of the game's items, and the use of a game item on the board.
	/// </summary>
	public class ItemInstance : NorneFen.ItemInstance {
		public ItemInstance(NorneFen.ItemTemplate template) : base(template) {
		}

		public ItemTemplate itemTemplate { get { return template as ItemTemplate; } }

		public GameItem gameItem { get { return template as GameItem; } }

		/// <summary>
		/// Every change is saved with the other item counts (PSAGameData.SaveItems skips it while
		/// loading or logged out).
		/// </summary>
		protected override void OnChangeItemCount() {
			if (PSADataManager.instance) {
				PSADataManager.instance.gameData.SaveItems();
			}
		}

		/// <summary>
		/// Only game items depend on the board; other items can always be used.
		/// </summary>
		[DataObservable]
		public bool isUsable { get { return gameItem ? gameItem.isUsable : true; } }

		public void UpdateUsable() {
			UpdateData("isUsable", isUsable);
		}

		public void UseItem(PSACellInfo cellInfo) {
			if (gameItem) {
				gameItem.UseItem(cellInfo);
			}
		}
	}
}
