using NorneFen;

namespace PopStarArcade {
	/// <summary>
	/// The game's item kinds: the framework's ItemTemplate with the starting count, the prices and
	/// the icons that the game's shop and inventory show.
	/// </summary>
	public class ItemTemplate : NorneFen.ItemTemplate {
		public int				initCount;
		/// <summary>
		/// Left out of the in-game item bar.
		/// </summary>
		public bool				hidden;
		/// <summary>
		/// Bought with diamonds on the server while online; such counts are not saved with the
		/// other items.
		/// </summary>
		public bool				useCoin;
		public int				coins;
		public bool				purchaseByCoin;
		public string			iconName;
		public string			shopIconName;
		public string			shopSmallIconName;
		public ItemSaleData[]	saleData = new ItemSaleData[0];
	}
}
