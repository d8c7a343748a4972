/*
 * Item kinds; Max is 7, the count before it.
 */
using UnityEngine;

namespace PopStarArcade {
public enum ItemType {
	None,
	
	Game,
	Retry,
	Save,
	Coin,
	Heart,
	Resurrect,
	
	Max
};
}
