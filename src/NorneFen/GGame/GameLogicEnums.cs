/*
 * Game logic states, tutorial drag directions and tutorial input types.
 */
namespace NorneFen.GGame {
public enum GameLogicStatus {
	None,

	Intro,
	Init,
	Ready,
	Playing,
	Scoring,
	Checkout,
	Bonus,
	Success,
	Failure,

	/// <summary>
	/// Max is 10, the number of states declared before it.
	/// </summary>
	Max
};

public enum TutorialDragDirection {
	None,

	Up,
	Left,
	Down,
	Right,
};

public enum TutorialInputType {
	None,

	Press,
	Click,
	Drag,

	Max
};
}
