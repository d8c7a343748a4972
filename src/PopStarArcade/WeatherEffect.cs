/*
 * Weather effects; Max is 3, the count before it.
 */
namespace PopStarArcade {
public enum WeatherEffect {
	None,
	
	Rain,
	Snow,
	
	Max
};
}
