/*
 * Ranking dialog holding a rank and an invitation flag; setting the flag stores it and reports it
 * through UpdateData under "invitation".
 */
using NorneFen;
using NorneFen.Network;
using NorneFen.UI;

namespace PopStarArcade
{
	public class UIDlgRanking : UIDialogBase
	{
		public Rank			rank;

		// Data members.
		private bool		mInvitation;

		/**
		 * Properties.
		 */
		[DataObservable()]
		public bool invitation {
			get { return mInvitation; }
			set {
				mInvitation	= value;
				UpdateData("invitation", value);
			}
		}
	}
}
