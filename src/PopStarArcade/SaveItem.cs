namespace PopStarArcade {
	/// <summary>
	/// The item that saves the game after a cleared stage.
	/// </summary>
	public class SaveItem : ItemTemplate {
	}
}
