namespace PopStarArcade {
	/// <summary>
	/// The item that continues a lost game by playing its last stage again.
	/// </summary>
	public class ResurrectItem : ItemTemplate {
	}
}
