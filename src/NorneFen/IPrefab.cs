/*
 * Interface exposing a single read-only prefab flag.
 */
using UnityEngine;

namespace NorneFen {
public interface IPrefab {
	bool isPrefab { get; }
}
}
