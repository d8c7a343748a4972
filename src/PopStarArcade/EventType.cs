/*
 * Event identifiers, numbered in separate blocks per game area.
 */
using UnityEngine;

namespace PopStarArcade {
public enum EventType {
	None,
	
	InventoryUpdate = 100,

	Intro_CameraMove = 1000,
	Stage_Success    = 1010,
	/// <summary>
	/// Stage_Failure and Stage_Intro take 1011 and 1012 from the value before them.
	/// </summary>
	Stage_Failure,
	Stage_Intro,

	Mission_Accomplished = 1100,
	Bonus_Score          = 1200,

	Game_PopCells        = 1300,
	Game_CellPop         = 1310,
	Game_CellBonus,
	Game_UndoFinished    = 1320,

	/// <summary>
	/// Max follows Game_UndoFinished and so is 1321.
	/// </summary>
	Max
};
}
