/*
 * Encryption choices for data; Max is 3, the count before it.
 */
using UnityEngine;

namespace NorneFen.Util {
public enum EncryptionType {
	None,
	
	BlowFish,
	AES,
	
	Max
};
} // namespace NorneFen.Util
