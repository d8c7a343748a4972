/*
 * Level information dialog that adds nothing to its base dialog.
 */
using UnityEngine;
using NorneFen;
using NorneFen.UI;

namespace PopStarArcade
{
	public class UIDlgLevelInfo : UIDialogBase
	{
	}
}
