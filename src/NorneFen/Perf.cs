/*
 * Enums for data access level, storage location and storage policy, plus a callback for option
 * level changes.
 */
using UnityEngine;

namespace NorneFen {
public enum DataAccessLevel {
	Private      = 0,
	PublicFriends = 10,
	PublicAll     = 20,
}

public enum DataStorageFlags {
	None = 0,

    Local   = 1,
	Network = 2,
	
	/// <summary>
	/// Max is 3, equal to Local and Network combined bitwise, although this enum has no Flags
	/// attribute.
	/// </summary>
	Max = 3
}

public enum DataStoragePolicy {
	None = 0,

	LastSaved = 1,
	MaxValue  = 2,
	MinValue  = 3,
	
	Max = 4
}

public interface IPerfHandler {
	void OnOptionChanged(int optionLevel);
}
}
