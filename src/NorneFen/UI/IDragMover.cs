/*
 * Interface receiving a per-move drag delta and accumulated drag sum.
 */
using UnityEngine;

namespace NorneFen.UI {
public interface IDragMover {
	void OnMovePad(Vector2 dragDelta, Vector2 dragSum);
}
}
