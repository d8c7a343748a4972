/*
 * Sound categories; Max is 5, the count of values before it.
 */
namespace NorneFen.FX {
public enum SoundType {
	None,
	
	BGM,
	Ambience,
	FX,
	UI,
	
	Max
};
} // NorneFen.FX
