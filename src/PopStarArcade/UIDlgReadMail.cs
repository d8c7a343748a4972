/*
 * Mail reading dialog: assigning mailData fills the sender, the message and an optional item
 * attachment, then rebuilds the buttons. Delete is always offered. Receive is offered only when an
 * item is attached, is still receivable and has not yet been received. Receiving asks MailManager
 * to claim the content. The dialog closes at once when the mail has no text; otherwise it closes
 * when a successful receive arrives through onReceiveContent, which is subscribed in Start and
 * removed in OnDestroy.
 */
using UnityEngine;
using NorneFen;
using NorneFen.Mail;
using NorneFen.Network;
using NorneFen.UI;

namespace PopStarArcade
{
	public class UIDlgReadMail : UIDlgCommon
	{
		public UILabel			labelSender;
		public UILabel			labelMessage;
		public UISprite			spriteItem;
		public UILabel			labelItemCount;
		public GameObject		objectItem;
		public GameObject		receivedItem;
		public UICloneTween		itemTween;
		public bool				test;

		private MailData		mMailData;
		private ItemTemplate	mItemTemplate;
		/// <summary>
		/// Starts at 1 and keeps its last value when a mail without an item is shown, since
		/// RefreshMailData sets it only for item mail.
		/// </summary>
		private int				mItemCount	= 1;

		/* Properties */

		public MailData mailData {
			get { return mMailData; }
			set {
				mMailData		= value;
				RefreshMailData();
			}
		}

		public string sender {
			get { return labelSender ? labelSender.text : string.Empty; }
			set { if (labelSender) labelSender.text = value; }
		}

		public string message {
			get { return labelMessage ? labelMessage.text : string.Empty; }
			set { if (labelMessage) labelMessage.text = value; }
		}

		public ItemTemplate itemTemplate {
			get { return mItemTemplate; }
			set {
				mItemTemplate	= value;
				// objectItem is toggled only when spriteItem is assigned; without spriteItem the
				// template is stored but nothing visible changes.
				if (spriteItem)
				{
					if (mItemTemplate)
					{
						objectItem.SetActive(true);
						spriteItem.spriteName	= mItemTemplate.shopSmallIconName;
					}
					else
					{
						objectItem.SetActive(false);
					}
				}
			}
		}

		public int itemCount {
			get { return mItemCount; }
			set {
				// The label is rewritten even when the value is unchanged.
				if (labelItemCount)
					labelItemCount.text	= value.ToString();
				if (mItemCount == value)
					return;
				mItemCount	= value;
			}
		}

		/* Monobehaviour methods */

		protected override void Start()
		{
			base.Start();
			// Event handlers
			MailManager.instance.onReceiveContent.Add(OnReceivedContent);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Removal is skipped when MailManager.instance no longer exists.
			if (MailManager.instance)
				MailManager.instance.onReceiveContent.Remove(OnReceivedContent);
		}

		protected virtual void Update()
		{
		}

		/* Utility functions */

		void RefreshMailData()
		{
			// Clear buttons
			ClearButtons();
			if (mailData == null)
				return;
			// Common
			sender			= mailData.sender.name;
			// Attachment
			if (mailData.content as MailContentItem != null)
			{
				MailContentItem	content		= (MailContentItem)mailData.content;
				message		= content.message;
				itemTemplate	= content.itemTemplate as ItemTemplate;
				itemCount		= content.itemCount;
			}
			else
			{
				message			= string.Empty;
				itemTemplate	= null;
			}
			if (objectItem)
				objectItem.SetActive(itemTemplate);
			// Button
			AddLabelButton("Button/Delete", true, OnDeleteMail);
			if (itemTemplate && mailData.status != MailStatus.ContentReceived && mailData.content.receivable)
			{
				UIDialogButton	button	= AddLabelButton("Button/Receive", false, OnReceiveContent);
			}
			if (receivedItem)
				receivedItem.SetActive(mailData.status == MailStatus.ContentReceived);
		}

		/* Event handlers */

		public void OnDeleteMail(UIDialogBase dlg, object arg)
		{
			MailManager.instance.DeleteMail(mailData.guid, true);
		}

		public void OnReceiveContent(UIDialogBase dlg, object arg)
		{
			if (mailData == null)
				return;
			// Repeat clicks after receiving, and clicks on non-receivable content, do nothing.
			if (mailData.status == MailStatus.ContentReceived)
				return;
			if (!mailData.content.receivable)
				return;
			// Close dialog only if mail has no text message
			if (!mailData.content.hasMessage)
				CloseDialog();
			MailManager.instance.ReceiveContent(mailData.guid, true);
			// Show tweening only when dialog closed
			if (itemTween)
				itemTween.Play(Mathf.Min(20, itemCount), itemTemplate == ItemManager.instance.heartItem.itemTemplate ? 0 : 1);
		}

		private void OnReceivedContent(MailStatusRequest request, MailStatusResponse response)
		{
			// An error response leaves the dialog open.
			if (response.errorCode == ErrorCode.OK)
				CloseDialog();
		}
	}
}
