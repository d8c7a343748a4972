/*
 * Enums for mission scope, mission type and reward type, with mission types numbered in blocks per
 * kind.
 */
namespace PopStarArcade {
	/// <summary>
	/// ミッションの対象範囲
	/// </summary>
	public enum MissionScope {
		Achievement,
		Stage,
		
		Max
	};
	
	/// <summary>
	/// ミッションの種類
	/// </summary>
	public enum MissionType {
		ClearTypedCell   = 100,
		/// <summary>
		/// Each unnumbered member takes the previous value plus one: AllClears is 101, PlayGame is
		/// 205 and ContPlayGame is 405.
		/// </summary>
		AllClears,
		
		GameScore        = 200,
		StageScore,
		WeatherScore,
		PopCount,
		MissionClear,
		PlayGame,

		/// 連続達成
		ContStageScore   = 400,
		ContPopCount,
		ContWeatherScore,
		ContMissionClear,
		ContAllClears,
		ContPlayGame,

		/// オールクリアに関わるミッション
		AllClearPopCount = 500,

		/// スコアに関わるミッション
		ExactScore = 501,
		ExactTargetScore = 502,
	};

	/// <summary>
	/// 報酬の種類
	/// </summary>
	public enum MissionRewardType {
		Item,
		
		Max
	};
}
