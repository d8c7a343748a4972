/*
 * Rank effect states; Max is 4, the count before it.
 */
using UnityEngine;

namespace PopStarArcade {
public enum RankEffectLogicStatus {
	None,
	
	Wait,
	ChangeInGame,
	ChangeInResult,
	
	Max
};
}
