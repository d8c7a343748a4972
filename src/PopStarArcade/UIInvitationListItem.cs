/*
 * One friend row with an invitation cooldown. The time the friend may next be invited is the last
 * recorded "Invitation" mail time plus invitationDelayMins. While that time is in the future, the
 * buttons are disabled and Update counts down on the label. A successful invite records the time,
 * restarts the countdown, plays a fly effect and grants one coin item.
 */
using UnityEngine;
using NorneFen;
using NorneFen.FX;
using NorneFen.Network;
using NorneFen.Mail;
using NorneFen.UI;
using NorneFen.SNS;

namespace PopStarArcade
{
	public class	UIInvitationListItem : UISNSFriendListItem
	{
		public	UILabel				labelTime;
		public	UIFlyTo				flyFX;
		public	Transform			flySource;
		
		public	UIButton[]			buttons = new UIButton[0];
		
		/// <summary>
		/// Cooldown in minutes; the default of 1440 minutes is 24 hours.
		/// </summary>
		public	int					invitationDelayMins = 1440;
		
		protected	System.DateTime	mSendableTime = System.DateTime.MinValue;
		protected	int				mLeftSeconds = 0;
		
		protected override void	InitItem()
		{
			base.InitItem();
			RefreshItem();
			HideTime();
		}
		
		public void		RefreshItem()
		{
			mSendableTime = friend.GetMailSentTime("Invitation") + new System.TimeSpan(0, invitationDelayMins, 0);
			// For example, 90.3 seconds remaining gives 90 here; a time already passed gives 0.
			mLeftSeconds = Mathf.Max(0, (int)(mSendableTime - Clock.UtcNow).TotalSeconds);
			
			RefreshButton();
		}
		
		protected virtual void	Update()
		{
			// Update does nothing once the countdown has reached zero or less.
			if (mLeftSeconds <= 0) { return; }
			
			System.DateTime		now = Clock.UtcNow;
			if (now >= mSendableTime)
			{
				mLeftSeconds = 0;
				RefreshButton();
			}
			else
			{
				PrintTimeLeft(mSendableTime - now);
			}
		}
		
		private void	PrintTimeLeft(System.TimeSpan timeLeft)
		{
			// The label is rewritten only when the rounded-up second changes. For example, 90.3
			// seconds rounds up to 91 and prints 00:01:30 from the Hours, Minutes and Seconds
			// components.
			int		timeLeftSec = (int)System.Math.Ceiling(timeLeft.TotalSeconds);
			if (timeLeftSec != mLeftSeconds)
			{
				labelTime.text = timeLeft.Hours.ToString("D2") + ":" + timeLeft.Minutes.ToString("D2") + ":" + timeLeft.Seconds.ToString("D2");
			}
			mLeftSeconds = timeLeftSec;
		}
		
		public void		HideTime()
		{
			if (labelTime.gameObject.activeSelf) { labelTime.gameObject.SetActive(false); }
		}
		
		public void		ShowTime()
		{
			if (!labelTime.gameObject.activeSelf) { labelTime.gameObject.SetActive(true); }
			TweenAlpha		tween = labelTime.GetComponent<TweenAlpha>();
			if (tween)
			{
				tween.ResetToBeginning();
				tween.PlayForward();
			}
		}
		
		private void	RefreshButton()
		{
			// enable is read before mLeftSeconds is zeroed. The zeroing makes PrintTimeLeft see a
			// changed value, so it rewrites the label, then stores the new rounded remaining time.
			bool	enable = mLeftSeconds <= 0;
			foreach (var button in buttons)
			{
				button.isEnabled = enable;
			}
			mLeftSeconds = 0;
			PrintTimeLeft(mSendableTime - Clock.UtcNow);
		}
		
		public void		OnInvite()
		{
			// While the cooldown runs, the invite is ignored.
			if (mLeftSeconds > 0) { return; }

			UIDlgCommon		dlg = UIManager.instance.OpenDialog<UIDlgCommon>(DialogType.Common);
			dlg.title = "Dialog/InvitationConfirm/Title";
			dlg.text = "Dialog/InvitationConfirm/Content";
			dlg.AddLabelButton("Button/Cancel", true, null);
			dlg.AddLabelButton("Button/AskOnline", false, OnInviteOK);
		}
		
		private void	OnInviteOK(UIDialogBase dlg, object arg)
		{
			dlg.CloseDialog();
			// The waiting key "Invite" must match the EndWaiting call in OnInviteResult.
			UIManager.instance.StartWaiting("Invite");
			SNSManager.instance.SendInvitation(friendId, OnInviteResult);
		}
		
		private void	OnInviteResult(string receiveId, bool result, string error)
		{
			UIManager.instance.EndWaiting("Invite");
			if (result)
			{
				friend.SetMailSentTime("Invitation", Clock.UtcNow);
				mSendableTime = Clock.UtcNow + new System.TimeSpan(0, invitationDelayMins, 0);
				mLeftSeconds = invitationDelayMins * 60;
				// RefreshItem recomputes the sendable time from the recorded sent time and updates
				// the buttons.
				RefreshItem();
				ShowTime();
				if (flyFX)
				{
					flyFX.source = flySource;
					// The coin is granted in OnInvitationSuccess, after the fly animation
					// finishes.
					StartCoroutine(UIFlyTo.ProcessPlay(flyFX, string.Empty, OnInvitationSuccess));
				}
			}
			else
			{
				UIDlgCommon		dlg = UIManager.instance.OpenErrorDialog();
				dlg.text = string.Format(LocalizationManager.instance.Get("Dialog/Error/Invite/Content"), error);
			}
		}
		
		public void		OnInvitationSuccess(UIFlyTo flyTo)
		{
			ItemManager.instance.AddItem(ItemManager.instance.coinItem.itemTemplate, 1);
		}
	}
}
