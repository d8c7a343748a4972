/*
 * Score sources; Max is 4, the count before it.
 */
namespace PopStarArcade {
public enum PSAScoreType {
	Pop,

	Mission,
	Weather,
	ClearBonus,

	Max
};
}
