using System.Collections.Generic;

namespace PopStarArcade {
	/// <summary>
	/// The player's items keyed by template guid.
	/// </summary>
	[System.Serializable]
	public class ItemDictionary : Dictionary<string, ItemInstance> {
	}
}
