/*
 * Ties a clickable widget to a dialog. A click is ignored while the component is disabled.
 * Otherwise it tells the dialog, raises onClick with the dialog and clickArg, closes the dialog
 * when closeDialog is set, and finally raises the static onStaticClick shared by every button.
 * Enabling or disabling the component toggles the UIButton.
 */
using NorneFen;
using UnityEngine;

namespace NorneFen.UI {
	public class UIDialogButton : MonoBehaviour {
		public UILabel label;
		public UISprite sprite;
		public UISprite spriteBack;

		public bool closeDialog;
		public UIDialogBase dialog;
		public object clickArg;
		
		public Vector2 size;
		protected UIButton mButton;
		
		public static EventDelegates1<UIDialogButton> onStaticClick = new EventDelegates1<UIDialogButton>();
		public EventDelegates2<UIDialogBase, object> onClick = new EventDelegates2<UIDialogBase, object>();

		void Awake() {
			mButton = GetComponent<UIButton>();
		}

		void OnEnable() {
			if (mButton) { mButton.isEnabled = true; }
		}

		void OnDisable() {
			if (mButton) { mButton.isEnabled = false; }
		}

		void OnClick() {
			if (!this.enabled) { return; }
			if (dialog) {
				dialog.OnClickButton(this);
			}
			if (onClick != null) {
				onClick.Invoke(dialog, clickArg);
			}
			if (closeDialog) {
				dialog.CloseDialog();
			}
			onStaticClick.Invoke(this);
		}
	}
}
