/*
 * SNS session states; Max is 11, the count before it.
 */
namespace NorneFen.SNS {
public enum Status {
	None = 0,

	Initializing,
	Initialized,
	InitFailed,
	
	LoggingIn,
	LoggedIn,
	LoginFailed,

	Logout,

	LoadingInfo,
	LoadedInfo,
	LoadInfoFailed,
	
	Max
};
}
