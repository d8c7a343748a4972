/*
 * Shows one friend row in the SNS ranking list and controls when the player can send that friend
 * an invitation, a heart item or a mail. RefreshItem works out a send deadline from the last
 * recorded send time of the matching mail kind plus a cooldown in minutes. Update counts that
 * deadline down on screen and calls RefreshButton once it passes. Each send action is refused
 * while seconds remain. For the player's own row, online, it also asks for a world rank and shows
 * it when the reply arrives.
 */
using System;
using UnityEngine;
using NorneFen;
using NorneFen.SNS;
using NorneFen.UI;
using NorneFen.Mail;

namespace PopStarArcade
{
	/// <summary>
	/// SNS friend list.
	/// </summary>
	public class RankItem : RankItemBase
	{
		/// <summary>
		/// These buttons are disabled while a cooldown is running and enabled again by
		/// RefreshButton once it ends.
		/// </summary>
		public UIButton[] buttons = new UIButton[0];
		public UILabel labelTime;

		// 세계 순위
		public UILabel labelWorldRank;
        public GameObject waitingWorldRank;

		/// <summary>
		/// Cooldowns in minutes; 1440 minutes is 24 hours between sends to the same friend.
		/// </summary>
		public int invitationDelayMins = 1440;
		public int itemSendDelayMins = 1440;

		public UIFlyTo flyFX;
		public Transform flySource;

		/// <summary>
		/// The moment the next send is allowed; MinValue until RefreshItem or a successful invite
		/// sets it.
		/// </summary>
		protected System.DateTime mSendableTime = System.DateTime.MinValue;
		/// <summary>
		/// Whole seconds left before sending is allowed; every send handler and Update treat a
		/// value above zero as "still cooling down".
		/// </summary>
		protected int mLeftSeconds = 0;

		protected override void InitItem()
		{
			base.InitItem();

			HideTime();
		}

		public override void RefreshItem()
		{
			base.RefreshItem();

			// 전송 가능한 시간
			if(friend.appFriend)
				mSendableTime = friend.GetMailSentTime("Item") + new System.TimeSpan(0, itemSendDelayMins, 0);
			else
				mSendableTime = friend.GetMailSentTime("Invitation") + new System.TimeSpan(0, invitationDelayMins, 0);

            // Clamped at zero, so a deadline already in the past gives 0 and no countdown.
            // Example: item sent at 10:00 with a 1440 minute delay gives a deadline of 10:00 the
            // next day.
            mLeftSeconds = Mathf.Max(0, (int)(mSendableTime - Clock.UtcNow).TotalSeconds);
			// 순위 레이블 일단 숨기기
			if(labelWorldRank)
				labelWorldRank.gameObject.SetActive(false);

			// 자신의 개인정보 갱신 시만 세계 순위 표시
			if(friend.selfUser && labelWorldRank && LoginManager.instance.isOnline)
			{
				// 웨이팅 메시지 표시
				if(waitingWorldRank)
					waitingWorldRank.SetActive(true);

				// 세계랭킹 알림
				int score = ManagerBase<PSADataManager>.instance.gameData.stats.maxScore;
				// The answer arrives later in OnWorldRank, which hides the waiting marker again.
				PHWorldRank.instance.RequestWorldRank(score, OnWorldRank);
			}

			RefreshButton();
		}

		void OnWorldRank(WorldRankRequest request, WorldRankResponse response)
		{
			// 웨이팅 메시지 가리기
			if(waitingWorldRank)
				waitingWorldRank.SetActive(false);

			// On error the rank label stays hidden, since RefreshItem switched it off before the
			// request.
			if(response.errorCode == NorneFen.Network.ErrorCode.OK && labelWorldRank)
			{
                // Shows "rank/count" with digit grouping in the current culture, e.g. 1234 of
                // 56789 becomes "1,234/56,789".
                labelWorldRank.text = response.Rank.ToString("N0")+"/"+response.Count.ToString("N0");
				labelWorldRank.gameObject.SetActive(true);
			}
		}

		protected virtual void Update()
		{
			// Nothing to update once the countdown has ended, so idle rows do no clock work.
			if(mLeftSeconds <= 0)
				return;

			DateTime now = Clock.UtcNow;
			// When the deadline is reached, zeroing the count before RefreshButton lets the
			// buttons come back enabled.
			if(now >= mSendableTime)
			{
				mLeftSeconds = 0;
				RefreshButton();
			}
			else
				PrintTimeLeft(mSendableTime - now);
		}

		void PrintTimeLeft(TimeSpan timeLeft)
		{
			// Rounds up, so 90.4 seconds left counts as 91 and the count reaches 0 only when the
			// time is really up.
			int timeLeftSecond = (int) Math.Ceiling(timeLeft.TotalSeconds);

			// The label is rewritten only when the whole-second count changes; 90.4 seconds shows
			// as 00:01:30 from the TimeSpan's hour, minute and second parts.
			if(timeLeftSecond != mLeftSeconds)
				labelTime.text = timeLeft.Hours.ToString("D2")+":"+timeLeft.Minutes.ToString("D2")+":"+timeLeft.Seconds.ToString("D2");
			mLeftSeconds = timeLeftSecond;
		}

		public void HideTime()
		{
			if(labelTime.gameObject.activeSelf)
				labelTime.gameObject.SetActive(false);
		}

		public void ShowTime()
		{
			ShowTime(true);
		}

		/// <summary>
		/// When the label has a TweenAlpha and disappear is true, the fade is replayed from its
		/// start each call.
		/// </summary>
		public void ShowTime(bool disappear)
		{
			if(!labelTime.gameObject.activeSelf)
				labelTime.gameObject.SetActive(true);
			TweenAlpha tweener = labelTime.GetComponent<TweenAlpha>();
			if(tweener && disappear)
			{
				tweener.ResetToBeginning();
				tweener.PlayForward();
			}
		}

		void RefreshButton()
		{
			// Only the matching one of the self, app-friend and non-app-friend objects is left
			// active.
			objectSelf.SetActive(friend.selfUser);
			if(friend.selfUser)
			{
				labelTime.gameObject.SetActive(false);
				objectAppFriend.SetActive(false);
				objectNoAppFriend.SetActive(false);
				foreach(var button in buttons)
				{
					button.isEnabled = false;
				}
			}
			else if(friend.appFriend)
			{
				objectNoAppFriend.SetActive(false);
				objectAppFriend.SetActive(true);
			}
			else
			{
				objectAppFriend.SetActive(false);
				objectNoAppFriend.SetActive(true);
			}

			// 전송 가능 여부에 따른 버튼 활성화 여부
			bool leftTimeExist = (mLeftSeconds > 0);
			// This loop runs for the player's own row as well, so its buttons end up enabled
			// exactly when no cooldown is left.
			foreach(var button in buttons)
			{
				button.isEnabled = !leftTimeExist;
			}

			// Zeroing first makes PrintTimeLeft rewrite the label and store the fresh remaining
			// count that Update and the send guards read.
			mLeftSeconds = 0;
			PrintTimeLeft(mSendableTime - Clock.UtcNow);
		}

		public void OnInvite()
		{
			if(mLeftSeconds > 0)
				return;

			// 초대장 보내기
			UIManager.instance.StartWaiting("Invite");
			// The result comes back in OnInviteResult; the "Invite" waiting state is ended there.
			SNSManager.instance.SendInvitation(friendId, OnInviteResult);
		}

		void OnInviteResult(string receiveId, bool result, string error)
		{
			UIManager.instance.EndWaiting("Invite");
			if(result)
			{
				// 친구 초대 성공
				ItemManager.instance.heartItem.itemCount++;
				// The send time must be recorded before RefreshItem below, which rebuilds the
				// deadline from it.
				friend.SetMailSentTime("Invitation", Clock.UtcNow);
				ManagerBase<PSADataManager>.instance.gameData.SaveInvitations();

				// 초대장 발송 후 다음 메일 보낼수 있는 시간
				mSendableTime = Clock.UtcNow + new TimeSpan(0, invitationDelayMins, 0);
				// Example: 1440 minutes gives 86400 seconds of cooldown.
				mLeftSeconds = invitationDelayMins * 60;
				RefreshItem();
				ShowTime();

				// The success dialog offers only a close button and has no title.
				UIDlgCommon dlg = UIManager.instance.OpenDialog<UIDlgCommon>(DialogType.Common);
				dlg.title = string.Empty;
				dlg.showCloseButton = false;
				dlg.text = "Message/InvitationSuccess";

				dlg.AddLabelButton("Button/Close", true, null);
			}
			else
			{
				// The error text from the SNS call is put into the localized error message.
				UIDlgCommon dlg = UIManager.instance.OpenErrorDialog();
				dlg.text = string.Format(LocalizationManager.instance.Get("Dialog/Error/Invite/Content"), error );
			}
		}

		/// <summary>
		/// Online the reward is requested as one diamond from the server; offline one coin is added
		/// locally.
		/// </summary>
		public void OnInvitationSuccess(UIFlyTo flyTo)
		{
			// 1개 지급
			if(LoginManager.instance.isOnline)
			{
				PHDiamondCount.instance.RequestDiamondCount(1);
			}
			else
			{
                ItemManager.instance.coinItem.itemCount++;
			}
		}

		public void OnSendHeart()
		{
			if(mLeftSeconds > 0)
				return;

			// 하트 1개 지급
            var heartItem = ItemManager.instance.heartItem.itemTemplate;
            // The mail holds one heart item; the cooldown guard above stops repeat sends.
            var content = new MailContentItem(string.Empty, heartItem, 1);
            content.decreaseItem = false;

            MailManager.instance.SendMail(MailUserType.User, friendId, content, true);
		}

		#region 메일 보내기 관련 코드
		public void OnSendMail()
		{
			if(mLeftSeconds > 0)
				return;

			// 메일 작성하기 열기
			UIDlgNewMail dlg = UIManager.instance.OpenDialog<UIDlgNewMail>(DialogType.NewMail);
			dlg.recipient = friend;
			// OnSendSuccess runs after the mail dialog reports success and refreshes this row and
			// its timer.
			dlg.onSendSuccess.Add(OnSendSuccess);
		}

		void OnSendSuccess()
		{
			RefreshItem();
			ShowTime();
		}
		#endregion
	}
}
