/*
 * Waiting dialog with one message label. The message setter keeps the key and shows its localized
 * text, and Awake writes that text into the label, or an empty string when no message is set.
 */
using NorneFen;

namespace NorneFen.UI {
	public class UIDlgWaiting : UIDialogBase {
		public UILabel labelMessage;
		
		string mMessage;
		public string message {
			get { return mMessage; }
			set {
				mMessage = value;
				if (labelMessage) {
					labelMessage.text = LocalizationManager.instance.Get(mMessage);
				}
			}
		}
		
		protected override void Awake() {
			base.Awake();
			if (labelMessage) { labelMessage.text = string.IsNullOrEmpty(mMessage) ? string.Empty : LocalizationManager.instance.Get(mMessage); }
		}
	}
}
