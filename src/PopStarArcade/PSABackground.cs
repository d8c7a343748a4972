/*
 * Forwards background presses to PSALogic and shows an optional finger transform that follows the
 * last UI hit while pressed.
 */
using UnityEngine;

namespace PopStarArcade {

public class PSABackground : MonoBehaviour {

	public Transform			colliderFinger;

	void Awake () {
		// hide finger
		if (colliderFinger) colliderFinger.gameObject.SetActive(false);
	}
	
	void OnPress (bool pressed) {
		if (pressed) PSALogic.instance.OnPressEmtpy();
		if (colliderFinger) {
			colliderFinger.gameObject.SetActive(pressed);
			// Snaps the finger to the press point at once.
			OnDrag(Vector2.zero);
		}
	}
	
	void OnDrag (Vector2 delta) {
		if (colliderFinger) {
			Vector3 point = UICamera.lastHit.point;
			point.z = colliderFinger.position.z;
			colliderFinger.position = point;
		}
	}
}

}
