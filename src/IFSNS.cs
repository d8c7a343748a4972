/*
 * Enums for iOS dialog results, gender and offer wall return status.
 */
using UnityEngine;

public enum IOSDialogResult {
	YES,
	NO,
	RATED,
	REMIND,
	DECLINED
}

public enum Gender {
	UNKNOW,
	MALE,
	FEMALE,
}

public enum OfferWallBackStatus { 
	none, 
	success,
	error
};
