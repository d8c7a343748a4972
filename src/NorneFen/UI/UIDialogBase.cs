/*
 * Base for dialogs; it gives each dialog its own render layers and closes it either at once or
 * after hide animations. Closing goes through Generic.OnClosedDialog. CloseDialog records the
 * call, so OnDestroy reports the close only for a dialog destroyed without CloseDialog.
 * onCloseDialog fires on destruction either way.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NorneFen;
using NorneFen.Util;

namespace NorneFen.UI {
	/// <summary>
	/// UI Dialog Base Class.
	/// </summary>
	[AddComponentMenu("NorneFen/UI/Base Dialog")]
	public class UIDialogBase : DataContainer {
		public iTweenDebut hideDebut;
		public iTweenDebut[] hideDebuts = new iTweenDebut[0];

		/// <summary>
		/// If true, the escape key close the dialog.
		/// </summary>
		public bool closeOnEscape = true;

		public bool rootDialog;
		public bool closeWithParent = true;

		public UIDialogButton buttonClose;
		public Camera[] subCameras = new Camera[0];
		public EventDelegates1<UIDialogBase> onCloseDialog = new EventDelegates1<UIDialogBase>();

		[System.NonSerialized]
		public float openedTime;

		[System.NonSerialized]
		public bool waitingClose;

		/// <summary>
		/// Set once buttonClose is clicked and never cleared.
		/// </summary>
		bool mIsClickedClose;
		public bool isClickedClose { get { return mIsClickedClose; } }
		
		bool mCloseCalled;
		public bool closeCalled { get { return mCloseCalled; } }

		public bool showCloseButton {
			get { return buttonClose && buttonClose.gameObject.activeSelf; }
			set {
				if (buttonClose) { buttonClose.gameObject.SetActive(value); }
			}
		}

		int mNextDialogLayer;
		public int nextDialogLayer { get { return mNextDialogLayer; } }

		Transform mTransform;
		public new Transform transform {
			get {
				if (!mTransform) { mTransform = base.transform; }
				return mTransform;
			}
		}

		protected virtual void Awake() {}

		protected virtual void Start() {}

		protected virtual void OnDestroy() {
			if (!mCloseCalled) {
				Generic.OnClosedDialog(this);
			}
			if (onCloseDialog != null){
				onCloseDialog.Invoke(this);
			}
		}

		public virtual void OnClickButton(UIDialogButton button) {
			if (button == buttonClose) { mIsClickedClose = true; }
		}
		
		/// <summary>
		/// Set layer number.
		/// </summary>
		/// <param name="layer">Dialog's layer number.</param>
		public void SetDialogLayer(int layer) {
			mNextDialogLayer = layer;
			
			Camera mainCamera = GetComponent<Camera>();
			UICamera uiCamera = GetComponent<UICamera>();
			// Without both a Camera and a UICamera nothing else changes, and nextDialogLayer
			// equals the given layer.
			if (!mainCamera || !uiCamera) { return; }
			
			// Layer 8 with two sub cameras puts the main camera on layer 8 at depth 80 and the sub
			// cameras on 9 and 10 at depths 81 and 82. nextDialogLayer is left at 11, the first
			// layer this dialog does not use.
			Generic.SetLayer(transform, gameObject.layer, mNextDialogLayer);
			mainCamera.cullingMask = 1 << mNextDialogLayer;
			mainCamera.eventMask = 1 << mNextDialogLayer;
			mainCamera.depth = mNextDialogLayer * 10;
			uiCamera.eventReceiverMask = 1 << mNextDialogLayer;
			mNextDialogLayer++;

			for (int i = 0; i < subCameras.Length; i++) {
				Camera subCamera = subCameras[i];
				UICamera subUiCamera = subCamera.GetComponent<UICamera>();
				Generic.SetLayer(transform, subCamera.gameObject.layer, mNextDialogLayer);
				subCamera.cullingMask = 1 << mNextDialogLayer;
				subCamera.eventMask = 1 << mNextDialogLayer;
				subCamera.depth = mainCamera.depth + i + 1;
				if (subUiCamera) {
					subUiCamera.eventReceiverMask = 1 << mNextDialogLayer;
				}
				mNextDialogLayer++;
			}
		}
		
		/// <summary>
		/// Close the Dialog.
		/// </summary>
		public void CloseDialog() {
			// The cast picks the overload that takes a process; null means no extra step before
			// destruction.
			CloseDialog((IEnumerator)null);
		}

		public void CloseDialog(IEnumerator process) {
			// A false result leaves the dialog open and mCloseCalled unset.
			if (!Generic.OnClosedDialog(this)) { return; }
			mCloseCalled = true;
			
			// Execute hide.
			if (hideDebut == null || !gameObject.activeInHierarchy) {
				// An inactive object cannot run a coroutine, so it is destroyed without hiding.
				Destroy(gameObject);
			} else {
				StartCoroutine(ProcessHide(process));
			}
		}
		
		IEnumerator ProcessHide(IEnumerator process) {
			hideDebut.Hide();
			foreach (iTweenDebut debut in hideDebuts) {
				if (debut) {
					debut.Hide();
				}
			}

			// Only the main hideDebut's hideDuration is waited for. The extra process is then
			// stepped through, passing on each value it yields, before the object is destroyed.
			yield return new WaitForSeconds(hideDebut.hideDuration);
			if (process != null) {
				while (process.MoveNext()) {
					yield return process.Current;
				}
			}
			Destroy(gameObject);
		}

	}
}
