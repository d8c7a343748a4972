namespace PopStarArcade {
	/// <summary>
	/// The item that plays the last stage again from the score it started with.
	/// </summary>
	public class RetryItem : ItemTemplate {
	}
}
