using UnityEngine;

namespace NorneFen.GDK {
/// <summary>
/// ステータスのポイント
/// </summary>
public enum TestPoint {
	/// <summary>
	/// Order gives each point's index: HP 0, MP 1, AP 2, AC 3.
	/// </summary>
	HP,
	MP,
	AP,
	AC
}
}
