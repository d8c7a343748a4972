using System;

namespace NorneFen.UI
{
	/// <summary>
	/// A dialog prefab with the name of the dialog type it is kept for.
	/// </summary>
	[Serializable]
	public class UIDialogData
	{
		public string		dialogType;
		public UIDialogBase	dialog;

		public static UIDialogData New(string dialogType, UIDialogBase dialog = null)
		{
			UIDialogData data = new UIDialogData();
			data.dialogType = dialogType;
			data.dialog = dialog;
			return data;
		}
	}
}
