/*
 * Dialog whose add-friend click handler has an empty body.
 */
using UnityEngine;
using NorneFen;
using NorneFen.UI;
using NorneFen.Network;

namespace PopStarArcade
{
	public class UIDlgInvitation : UIDialogBase
	{
		#region Methods

		public void OnClickAddFriend()
		{
		}
		#endregion
	}
}
