/*
 * Client connection states; Max is 7, the count before it.
 */
using UnityEngine;

namespace NorneFen.Network {
public enum ClientStatus {
	None,
	
	LoggingIn,
	LoggingOut,

	LoginFailed,
	
	LoadingInfo,
	LoadInfoFailed,

	LoggedIn,

	Max
};
}
