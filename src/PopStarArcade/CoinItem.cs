namespace PopStarArcade {
	/// <summary>
	/// The coin kinds: single play coins, and the SNS coins (diamonds) that the server keeps while
	/// online.
	/// </summary>
	public class CoinItem : ItemTemplate {
		public enum CoinType {
			Single,
			SNS,
		}

		public CoinType		coinType;
	}
}
