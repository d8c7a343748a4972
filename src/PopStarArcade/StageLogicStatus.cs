/*
 * Stage flow states; Max is 15, the count before it.
 */
namespace PopStarArcade {
public enum StageLogicStatus {
	None,
	
	Option,
	Intro,
	Init,
	Ready,
	Start,
	PlayGame,
	StageResult,
	NextStage,
	WaitRetry,
	GameResult,	
	WaitInput,
	
	NewGame,
	ResumeGame,
	LoadGame,
	
	Max
};
}
