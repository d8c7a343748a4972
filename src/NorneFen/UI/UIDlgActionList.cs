/*
 * Dialog that stacks actions vertically. Each AddAction clones the actionButton template, which
 * Start hides, and sets its sprite and localized label. AlignActions then places every clone
 * downward from the template's position, with actionGap between them. GetAction finds an added
 * action again by sprite name and label text.
 */
using UnityEngine;
using System.Collections.Generic;
using NorneFen;
using NorneFen.Util;

namespace NorneFen.UI {
	public class UIDlgActionList : UIDlgCommon {
		/// <summary>
		/// Clones in the order added, which is also their top-to-bottom order on screen.
		/// </summary>
		List<UIDialogButton> mActionButtonList = new List<UIDialogButton>();
		public UIDialogButton actionButton;
		public float actionGap = 10;

		protected override void Start() {
			base.Start();
			if (actionButton) {
				actionButton.gameObject.SetActive(false);
			}
		}
		
		public UIDialogButton AddSpriteAction(string spriteName, bool closeDialog, System.Action<UIDialogBase, object> onClick) {
			return AddAction(spriteName, string.Empty, closeDialog, onClick);
		}
		
		/// <summary>
		/// Add label action.
		/// </summary>
		/// <param name="labelText">Label's localize text.</param>
		/// <param name="closeDialog">If true, close dialog.</param>
		/// <param name="onClick">On click delegate.</param>
		/// <returns>Action's widget.</returns>
		public UIDialogButton AddLabelAction(string labelText, bool closeDialog, System.Action<UIDialogBase, object> onClick) {
			return AddAction(string.Empty, labelText, closeDialog, onClick);
		}
		
		/// <summary>
		/// Add sprite action.
		/// </summary>
		/// <param name="spriteName">Sprite's name.</param>
		/// <param name="labelText">Label's localize text.</param>
		/// <param name="closeDialog">If true, close dialog.</param>
		/// <param name="onClick">On click delegate.</param>
		/// <returns>Action's widget.</returns>
		public UIDialogButton AddAction(string spriteName, string labelText, bool closeDialog, System.Action<UIDialogBase, object> onClick) {
			return AddAction(spriteName, labelText, closeDialog, onClick, null);
		}

		public virtual UIDialogButton AddAction(string spriteName, string labelText, bool closeDialog, System.Action<UIDialogBase, object> onClick, object clickArg) {
			// The clone is set active here, since Start may already have hidden the template.
			UIDialogButton action = Generic.Instantiate<UIDialogButton>(actionButton);
			action.gameObject.SetActive(true);
			if (action.sprite) {
				// Only the empty string hides the sprite; any other value, null included, is set
				// as the sprite name. The label below follows the same rule.
				if (spriteName != string.Empty) {
					action.sprite.gameObject.SetActive(true);
					action.sprite.spriteName = spriteName;
				} else {
					action.sprite.gameObject.SetActive(false);
				}
			}
			if (action.label) {
				if (labelText != string.Empty) {
					action.label.gameObject.SetActive(true);
					action.label.text = LocalizationManager.instance.Get(labelText);
				} else {
					action.label.gameObject.SetActive(false);
				}
			}
			action.closeDialog = closeDialog;
			if (onClick != null) {
				action.onClick.Add(onClick);
				// clickArg is stored only together with a click handler.
				action.clickArg = clickArg;
			}
			mActionButtonList.Add(action);
			AlignActions();
			return action;
		}
		
		public virtual UIDialogButton GetAction(string spriteName, string labelText) {
			for (int i = 0; i < mActionButtonList.Count; i++) {
				// An empty string matches anything, and an action without that sprite or label
				// passes that test. The first match in add order wins. Label text is compared with
				// the displayed, localized text rather than the key given to AddAction.
				if (spriteName != string.Empty && mActionButtonList[i].sprite && mActionButtonList[i].sprite.spriteName != spriteName) {
					continue;
				}
				if (labelText != string.Empty && mActionButtonList[i].label && mActionButtonList[i].label.text != labelText) {
					continue;
				}
				return mActionButtonList[i];
			}
			return null;
		}

		public virtual void AlignActions() {
			Vector2 propertySize = Vector2.zero;
			if (labelText) {
				labelText.gameObject.SetActive(!string.IsNullOrEmpty(labelText.text));
			}
			for (int i = 0; i < mActionButtonList.Count; i++) {
				// Each height comes from the widget bounds under that action's own transform.
				mActionButtonList[i].size = NGUIMath.CalculateRelativeWidgetBounds(mActionButtonList[i].transform).size;
				propertySize.y += mActionButtonList[i].size.y;
			}
			propertySize.y += actionGap * (mActionButtonList.Count - 1);
			
			Vector3 tempPosition = actionButton.transform.localPosition;
			// With the template at y 0, heights 40 and 60 and a gap of 10, the actions sit at y 0
			// and y -50.
			for (int i = 0; i < mActionButtonList.Count; i++) {
				mActionButtonList[i].transform.localPosition = tempPosition;
				tempPosition.y -= mActionButtonList[i].size.y;
				tempPosition.y -= actionGap;
			}
		}
	}
}
