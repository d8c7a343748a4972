/*
 * Friend ranking list that reloads when the player drags past the top and releases, and that
 * animates the player's own row to a new rank. A release beyond refreshOffset sets a flag. Update
 * sends the friend-data request once the camera is back within the offset, and LateUpdate pins the
 * camera until the rebuilt list arrives. A sent-heart result opens a dialog and updates the
 * receiver's row.
 */
using NorneFen;
using NorneFen.Mail;
using NorneFen.Network;
using NorneFen.SNS;
using NorneFen.UI;
using System.Collections.Generic;
using UnityEngine;

namespace PopStarArcade
{
	public class Rank : RankBase
	{
		public string rankKey = "SelfRank";
		public float refreshOffset = 80f;
		public List<SNSUser> originFriendList;
		[System.NonSerialized]
		public int prevRank;
		[System.NonSerialized]
		public int newRank;
		private bool mShouldRefresh;
		private bool mIsRefreshing;
		private Vector3 mPrevCamPos;
		private string mLastReceiver;

        private void TestCallBack(string str) 
        {
            Logger.Log("XXXX:" + str);
        }

		protected override void Start()
		{
			base.Start();

			// The mail handler is removed again in OnDestroy, so the mail manager stops calling
			// this list once it is gone.
			ManagerBase<MailManager>.instance.onSendMail.Add(OnSendMail);
			draggableCamera.onPress.Add(OnDragPressed);
            

		}

        

        public void InviteOnClick()
        {
            if (AlvaraHelper.IsNetWork())
            {
                AlvaraHelper.Invite();
            }
            else
            {
                UIDlgCommon err_dlg = UIManager.instance.OpenErrorDialog();

                err_dlg.title = "Dialog/Error/NoticeList/Title";
                err_dlg.text = "Dialog/Error/NoticeList/Content";
            }
        }

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// The check skips removal when the manager instance is missing or destroyed.
			if (ManagerBase<MailManager>.instance)
			{
				ManagerBase<MailManager>.instance.onSendMail.Remove(OnSendMail);
			}
		}



		private void OnDragPressed(bool isPressed)
		{
			if (isPressed)
				return;

			// Distance past the top bound. At y 250 with max.y 150 it is 100, which meets the
			// default refreshOffset of 80 and marks a refresh on release.
			float camDiff = mCameraTransform.localPosition.y - cameraBounds.max.y;

			if (camDiff < refreshOffset)
				return;

			mShouldRefresh = true;
		}

		protected override void Update()
		{
			base.Update();

			if (mShouldRefresh)
			{
				float camDiff = mCameraTransform.localPosition.y - cameraBounds.max.y;

				// The request waits until the camera is back within the offset. That position is
				// saved for LateUpdate to hold and for the rebuilt list to return to.
				if (camDiff <= refreshOffset)
				{
					mPrevCamPos = mCameraTransform.localPosition;
					RefreshRank();
				}
			}
		}

		protected virtual void LateUpdate()
		{
			if (mIsRefreshing)
			{
				mCameraTransform.localPosition = mPrevCamPos;
			}
		}

		public void RefreshRank()
		{
			var gameData = ManagerBase<PSADataManager>.instance.gameData;
			string key = string.Format("{0},{1}",
				gameData.keyMaxScore,
				gameData.keyMaxStage);

			// Clearing mShouldRefresh here keeps Update from sending the request again on every
			// frame.
			mShouldRefresh = false;
			mIsRefreshing = true;
			PHFriendData.instance.RequestFriendData(SNSManager.instance.GetFriendIds(true), key, OnResponseRank);
		}

		private void OnResponseRank(FriendDataRequest request, FriendDataResponse response)
		{
			// On failure only the camera hold is lifted, and the current list stays.
			if (response.errorCode == ErrorCode.OK)
			{
				ClearList();
				OnLoggedIn();
			}
			else
			{
				mIsRefreshing = false;
			}
		}

		protected override void OnSortedList()
		{
		}

		protected override void OnInitFriendList()
		{
			base.OnInitFriendList();
			UpdateBounds(false);

			if (mIsRefreshing)
			{
				MoveToPosition(mPrevCamPos, true, true, 0);
				mIsRefreshing = false;
				return;
			}

			// If the rank is unchanged, the list only scrolls to the own row. Otherwise the new
			// rank is stored in gameData and animated.
			if (prevRank == newRank)
			{
				MoveToItem(newRank, 0, true);
				return;
			}

			ManagerBase<PSADataManager>.instance.gameData.scoreRank = newRank;
			ChangeRank(newRank);
			mCameraTransform.localPosition += Vector3.left * mCameraTransform.localPosition.x;
		}

		protected override void OnPostChangeRank()
		{
			base.OnPostChangeRank();
			// Restores the list kept in originFriendList once the rank animation ends.
			friendList = originFriendList;
		}

		private void OnSendMail(NorneFen.Network.SendMailRequest request, NorneFen.Network.SendMailResponse response)
		{
			if (response.errorCode == ErrorCode.OK)
			{
				var dlg = UIManager.instance.OpenDialog<UIDlgCommon>(DialogType.Common);

				dlg.title = string.Empty;
				dlg.showCloseButton = false;
				dlg.text = "Message/SendHeartSuccess";

				dlg.AddLabelButton("Button/Close", true, null);
				// The receiver id travels as clickArg so OnSendMessage can cast it back to a
				// string.
				dlg.AddLabelButton("Button/SendMsg", false, OnSendMessage).clickArg = request.ReceiverId;

				dlg.onCloseDialog.Add(OnSendMailClosed);

				// Kept so OnSendMailClosed can find the same row. Its time is hidden while the
				// dialog is open and shown again on close.
				mLastReceiver = request.ReceiverId;

				foreach (RankItem item in mVisibleItems)
				{
					if (item.friendId == mLastReceiver)
					{
						item.RefreshItem();
						item.ShowTime(false);
						break;
					}
				}
			}
			else
			{
				var dlg = UIManager.instance.OpenErrorDialog();
				dlg.text = string.Format(LocalizationManager.instance.Get("Dialog/Error/SendHeart/Content"), response.errorString);
			}
		}

		private void OnSendMailClosed(UIDialogBase dlg)
		{
			foreach (RankItem item in mVisibleItems)
			{
				if (item.friendId == mLastReceiver)
				{
					item.ShowTime();
					break;
				}
			}
		}

		private void OnSendMessage(UIDialogBase dlg, object arg)
		{
			dlg.CloseDialog();
			string receiver = (string)arg;

            if (AlvaraHelper.IsNetWork())
            {
                AlvaraHelper.SendToFriends(receiver);
            }

		}
	}
}
