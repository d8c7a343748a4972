/*
 * Writes the current Clock time into a label every frame, in displayFormat when one is set, and
 * hides itself outside debug builds when onlyDevelopment is on.
 */
using UnityEngine;
using NorneFen;

namespace NorneFen.UI {
	public class UIClock : MonoBehaviour {
		public UILabel labelClock;
		public bool onlyDevelopment;
		public string displayFormat;
		
		protected virtual void Awake() {
			if (!labelClock) { labelClock = GetComponent<UILabel>(); }
			if (onlyDevelopment && !Application.isDebugBuild) {
				gameObject.SetActive(false);
			}
		}
		
		protected virtual void Update() {
			if (string.IsNullOrEmpty(displayFormat)) {
				labelClock.text = Clock.Now.ToString();
			} else {
				labelClock.text = Clock.Now.ToString(displayFormat);
			}
		}
	}
}
