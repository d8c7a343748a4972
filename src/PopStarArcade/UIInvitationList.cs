using System.Collections.Generic;
using UnityEngine;
using NorneFen;
using NorneFen.UI;
using NorneFen.Network;
using NorneFen.Mail;
using NorneFen.SNS;

namespace PopStarArcade
{
	/// <summary>
	/// Friend list for invitations that reacts to mail send results from MailManager. On success it
	/// shows a confirmation dialog and restarts the countdown on the matching rows. On failure it
	/// shows an error dialog.
	/// </summary>
	public class	UIInvitationList : UISNSFriendList
	{
		protected override void	Start()
		{
			base.Start();
			// Subscribed here and removed in OnDestroy. Without the removal, MailManager would
			// keep calling back into a destroyed list.
			MailManager.instance.onSendMail.Add(OnSendMail);
		}
		
		protected override void	OnDestroy()
		{
			base.OnDestroy();
			if (MailManager.instance)
			{
				MailManager.instance.onSendMail.Remove(OnSendMail);
			}
		}
		
		public override bool	IsFriendExclude(SNSUser friend)
		{
			return base.IsFriendExclude(friend);
		}

		/// <summary>
		/// Empty override that does not call the base implementation.
		/// </summary>
		protected override void	OnSortedList()
		{
		}
		
		private void	OnSendMail(SendMailRequest request, SendMailResponse response)
		{
			if (response.errorCode == ErrorCode.OK)
			{
				UIDlgCommon		dlg = UIManager.instance.OpenDialog<UIDlgCommon>(DialogType.Common);
				dlg.title = string.Empty;
				dlg.showCloseButton = false;
				dlg.text = "Message/SendHeartSuccess";
				dlg.AddLabelButton("Button/Close", true, null);
				
				// Only rows that are currently visible are refreshed. The foreach casts each entry
				// to UIInvitationListItem.
				foreach (UIInvitationListItem item in mVisibleItems)
				{
					if (item.friendId == request.ReceiverId)
					{
						item.RefreshItem();
						item.ShowTime();
					}
				}
			}
			else
			{
				UIDlgCommon		dlg = UIManager.instance.OpenErrorDialog();
				// The localized error text is a format string, and the server's error text is
				// inserted into it.
				dlg.text = string.Format(LocalizationManager.instance.Get("Dialog/Error/SendHeart/Content"), response.errorString);
			}
		}
	}
}
