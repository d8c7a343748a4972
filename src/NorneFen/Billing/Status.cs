/*
 * Billing states from initialization through purchase; Max is 7.
 */
using UnityEngine;

namespace NorneFen.Billing {
public enum Status {
	None,
	Initializing,
	InitializationFailed,
	
	Waiting,
	
	Purchasing,
	Purchased,
	PurchaseFailed,
	
	Max
};
} // NorneFen.Billing
