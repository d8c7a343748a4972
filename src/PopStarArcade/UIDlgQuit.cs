using UnityEngine;
using NorneFen.UI;

namespace PopStarArcade
{
	/// <summary>
	/// Adds a quit confirmation to the UIDlgCommon on the same object, which RequireComponent
	/// guarantees exists.
	/// </summary>
	[RequireComponent(typeof(UIDlgCommon))]
	public class UIDlgQuit : MonoBehaviour
	{
		// Components
		private UIDlgCommon		mDialog;

		/** 
		* Monobehaviour methods.
		*/
		protected virtual void Start()
		{
			mDialog		= GetComponent<UIDlgCommon>();
			mDialog.showTitle	= true;
			mDialog.title		= "Dialog/Quit/Title";
			mDialog.text		= "Dialog/Quit/Content";
			// Cancel has no handler; OK exits through AlvaraHelper. Both buttons are set up with
			// the same second argument.
			mDialog.AddLabelButton("Button/Cancel", true, null);
			mDialog.AddLabelButton("Button/OK", true, OnQuitGame);
		}

		/** 
		* Event handlers.
		*/
		public void OnQuitGame(UIDialogBase dlg, object arg)
		{
			AlvaraHelper.finishGameExit();
		}
	}
}
