///
///	GameDataType.cs
///	DataBinding custom types for Game.
///


namespace NorneFen.GGame
{
	/// <summary>
	/// Tag strings passed to DataSerializable and PrepareSerialze to select which members are
	/// saved.
	/// </summary>
	public class GameDataType
	{
		public const string STAGE = "Stage";
		public const string PLAY = "Play";
	}
}
