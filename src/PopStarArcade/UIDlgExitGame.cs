/*
 * Exit dialog built on the common dialog; its exit handler closes every open dialog.
 */
using UnityEngine;
using NorneFen;
using NorneFen.UI;

namespace PopStarArcade
{
	public class UIDlgExitGame : UIDlgCommon
	{
		public UIDialogButton buttonOK;
		public UIDialogButton buttonCancel;

		public void OnClickExit()
		{
			UIManager.instance.CloseAllDialogs();
		}
	}
}
