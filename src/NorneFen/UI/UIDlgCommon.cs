/*
 * Dialog with a title, a localized body text and a row of buttons. The title and text setters keep
 * the given key and show its localized string. Each AddButton variant clones the hidden button
 * template and sets its sprite, mapped through UIManager.GetSpriteName, and its localized label.
 * AlignButtons then spreads all clones evenly across contentFrame's width. GetButton finds a
 * button again, and ClearButtons destroys them.
 */
using System;
using System.Collections.Generic;
using NorneFen;
using NorneFen.Util;
using UnityEngine;

namespace NorneFen.UI {
	/// <summary>
	/// UI Dialog Common.
	/// </summary>
	public class UIDlgCommon : UIDialogBase {
		public GameObject objectTitle;
		public UILabel labelTitle;
		public UILabel labelText;
		public UISprite contentFrame;

		public UIDialogButton button;
		/// <summary>
		/// Clones in add order, laid out left to right.
		/// </summary>
		List<UIDialogButton> mButtonList = new List<UIDialogButton>();

		bool mShowTitle = true;
		public bool showTitle {
			get { return mShowTitle; }
			set {
				mShowTitle = value;
				if (objectTitle) { objectTitle.SetActive(value); }
			}
		}

		string mTitle;
		public string title {
			// Returns the key, not the localized text shown.
			get { return mTitle; }
			set {
				mTitle = value;
				if (labelTitle) {
					labelTitle.text = LocalizationManager.instance.Get(mTitle);
				}
			}
		}

		string mText;
		public string text {
			get { return mText; }
			set {
				mText = value;
				if (labelText) {
					labelText.text = LocalizationManager.instance.Get(mText);
				}
			}
		}

		protected override void Start() {
			base.Start();
			// The template stays hidden; AddButton activates each clone itself.
			if (button) {
				button.gameObject.SetActive(false);
			}
		}

		public UIDialogButton AddSpriteButton(string spriteName, string backSpriteName, bool closeDialog, System.Action<UIDialogBase, object> onClick) {
			UIDialogButton button = AddButton(spriteName, string.Empty, closeDialog, onClick);
			// An empty back sprite name keeps the template's back sprite; any other name is mapped
			// like the main sprite.
			if (button.spriteBack && backSpriteName != string.Empty) {
				backSpriteName = ManagerBase<UIManager>.instance.GetSpriteName(backSpriteName);
				button.spriteBack.spriteName = backSpriteName;
			}
			return button;
		}

		public UIDialogButton AddLabelButton(string labelText, string backSpriteName, bool closeDialog, System.Action<UIDialogBase, object> onClick) {
			UIDialogButton button = AddButton(string.Empty, labelText, closeDialog, onClick);
			if (button.spriteBack && backSpriteName != string.Empty) {
				backSpriteName = ManagerBase<UIManager>.instance.GetSpriteName(backSpriteName);
				button.spriteBack.spriteName = backSpriteName;
			}
			return button;
		}
		
		public UIDialogButton AddSpriteButton(string spriteName, bool closeDialog, System.Action<UIDialogBase, object> onClick) {
			return AddButton(spriteName, string.Empty, closeDialog, onClick);
		}
		
		/// <summary>
		/// Add label button.
		/// </summary>
		/// <remarks>
		/// There's no suffix because there are alredly overloadings.
		/// </remarks>
		/// <param name="labelText">Label's localize text.</param>
		/// <param name="closeDialog">If true, close dialog.</param>
		/// <param name="onClick">On click delegate.</param>
		/// <returns>Button's widget.</returns>
		public UIDialogButton AddLabelButton(string labelText, bool closeDialog, System.Action<UIDialogBase, object> onClick) {
			return AddButton(string.Empty, labelText, closeDialog, onClick);
		}
		
		/// <summary>
		/// Add sprite button.
		/// </summary>
		/// <param name="spriteName">Sprite's name.</param>
		/// <param name="labelText">Label's localize text.</param>
		/// <param name="closeDialog">If true, close dialog.</param>
		/// <param name="onClick">On click delegate.</param>
		/// <returns>Button's widget.</returns>
		public UIDialogButton AddButton(string spriteName, string labelText, bool closeDialog, System.Action<UIDialogBase, object> onClick) {
			return AddButton(spriteName, labelText, closeDialog, onClick, null);
		}

		public virtual UIDialogButton AddButton(string spriteName, string labelText, bool closeDialog, System.Action<UIDialogBase, object> onClick, object clickArg) {
			UIDialogButton knob = Generic.Instantiate<UIDialogButton>(button);
			if (knob.sprite) {
				// Only the empty string hides a part; null is passed on as a name.
				if (spriteName != string.Empty) {
					spriteName = ManagerBase<UIManager>.instance.GetSpriteName(spriteName);
					knob.sprite.gameObject.SetActive(true);
					knob.sprite.spriteName = spriteName;
				} else {
					knob.sprite.gameObject.SetActive(false);
				}
			}
			if (knob.label) {
				if (labelText != string.Empty) {
					knob.label.gameObject.SetActive(true);
					knob.label.text = LocalizationManager.instance.Get(labelText);
				} else {
					knob.label.gameObject.SetActive(false);
				}
			}
			knob.closeDialog = closeDialog;
			knob.gameObject.SetActive(true);
			if (onClick != null) {
				knob.onClick.Add(onClick);
				// clickArg is stored only together with a click handler.
				knob.clickArg = clickArg;
			}
			mButtonList.Add(knob);
			AlignButtons();
			return knob;
		}
		
		public virtual UIDialogButton GetButton(string spriteName, string labelText) {
			for (int i = 0; i < mButtonList.Count; i++) {
				// The query name is mapped the same way as in AddButton, so the name given there
				// matches. An empty string, or a missing sprite or label, passes that test, and
				// labels are compared with their localized text.
				if (spriteName != string.Empty && mButtonList[i].sprite && mButtonList[i].sprite.spriteName != ManagerBase<UIManager>.instance.GetSpriteName(spriteName)) {
					continue;
				}
				if (labelText != string.Empty && mButtonList[i].label && mButtonList[i].label.text != labelText) {
					continue;
				}
				return mButtonList[i];
			}
			return null;
		}

		public void ClearButtons() {
			// Destroys only the clones, never the template, and skips clones already destroyed. No
			// realignment follows.
			foreach (UIDialogButton knob in mButtonList) {
				if (knob) {
					Destroy(knob.gameObject);
				}
			}
			mButtonList.Clear();
		}

		public virtual void AlignButtons() {
			Vector2 contentSize = NGUIMath.CalculateRelativeWidgetBounds(contentFrame.transform).size;
			Vector2 buttonTotalSize = Vector2.zero;
			for (int i = 0; i < mButtonList.Count; i++) {
				mButtonList[i].size = NGUIMath.CalculateRelativeWidgetBounds(mButtonList[i].transform).size;
				// Both axes are summed, but only the width is used.
				buttonTotalSize += mButtonList[i].size;
			}
			// Each button gets gap on both sides, so neighbouring buttons are 2 × gap apart. With
			// a 600-wide frame and buttons 100 and 200 wide, gap is (600 - 300) / 4 = 75, and the
			// centres land at -175 and 75.
			float gap = (contentSize.x - buttonTotalSize.x) / (mButtonList.Count * 2);
			
			Vector3 tempPosition = button.transform.localPosition;
			// Layout starts half the frame width left of x 0; y and z come from the template.
			tempPosition.x = -contentSize.x / 2;
			for (int i = 0; i < mButtonList.Count; i++) {
				tempPosition.x += gap;
				tempPosition.x += mButtonList[i].size.x / 2;
				mButtonList[i].transform.localPosition = tempPosition;
				tempPosition.x += mButtonList[i].size.x / 2;
				tempPosition.x += gap;
			}
		}
	}
}
