/*
 * Intro sequence states; Max is 7, the count before it.
 */
using UnityEngine;

namespace PopStarArcade {
public enum IntroLogicStatus {
	None,
	
	WaitingPower,
	Booting,
	Checking,
	Resetting,
	WaitingCoin,
	Done,
	
	Max
};
} // namespace PopStarArcade
