/*
 * Mailbox dialog that switches the base mail list between friend mail and system mail, and can
 * open a new-mail dialog addressed to the system user. Awake starts on the friends view. Each
 * filter button sets both exclude flags and then refreshes the list.
 */
using UnityEngine;
using NorneFen;
using NorneFen.UI;
using NorneFen.SNS;
using NorneFen.Mail;


namespace PopStarArcade
{
	public class UIDlgMailbox : NorneFen.UI.UIDlgMailbox
	{
		#region Methods

		protected override void Awake()
		{
			base.Awake();
			
			mailList.excludeSystem = true;
			mailList.excludeFriends = false;
		}
		
		public void OnSendMailToSystem()
		{
			UIDlgNewMail dlg = UIManager.instance.OpenDialog<UIDlgNewMail>(DialogType.NewMail);
			dlg.recipient = SNSManager.instance.systemUser;
			dlg.onSendSuccess.Add(OnSendSuccess);
		}
		
		private void OnSendSuccess()
		{
		}
		
		public void OnClickFilterFriends()
		{
			mailList.excludeSystem = true;
			mailList.excludeFriends = false;
			mailList.RefreshMailList();
		}
		
		public void OnClickFilterCS()
		{
			mailList.excludeSystem = false;
			mailList.excludeFriends = true;
			mailList.RefreshMailList();
		}
		#endregion
	}
}
