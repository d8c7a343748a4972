/*
 * Fills a mailbox row from its mail data when the base class initializes the item. It picks the
 * friend or customer-service layout, the item icon, the count and the age labels. It subscribes to
 * the content's received event and unsubscribes on release. When an item is received, the heart or
 * coin icon flies out of the row, and the stored count is written again when the flight ends.
 * Opening the row shows the read-mail dialog for the same mail.
 */
using UnityEngine;
using NorneFen;
using NorneFen.Mail;
using NorneFen.UI;

namespace PopStarArcade
{
	public class UIMailListItem : NorneFen.UI.UIMailListItem
	{
		public GameObject objectFriend;
		public GameObject objectCS;

		public UIFlyTo flyHeart;
		public UIFlyTo flyCoin;
		public Transform flySource;

		public UILabel[] labelMessage = new UILabel[0];
		public UISprite[] spriteItem = new UISprite[0];
		public UILabel[] labelItemCount = new UILabel[0];
		public UILabel[] labelReceived = new UILabel[0];
		public UILabel[] labelDaysLeft = new UILabel[0];
		
		public string heartSpriteName = "Button_Heart_Take";
		public string diamondSpriteName = "Button_Diamond_Take";
		
		protected override void InitItem()
		{
			base.InitItem();
			
			// Null when the content is not an item mail; every label below then shows an empty
			// string.
			MailContentItem contentItem = mailData.content as MailContentItem;

			// The sender's systemUser flag chooses exactly one of the two objects.
			objectFriend.SetActive(!mailData.sender.systemUser);
			objectCS.SetActive(mailData.sender.systemUser);
			
			foreach(UILabel label in labelMessage)
			{
				if (label) label.text = (contentItem == null) ? string.Empty : contentItem.message;
			}
			
			foreach(UISprite sprite in spriteItem)
			{
				if (sprite)
				{
					// Mail with no item template hides the icon entirely.
					if (contentItem == null || !contentItem.itemTemplate)
					{
						sprite.gameObject.SetActive(false);
					}
					else
					{
						sprite.gameObject.SetActive(true);
						
						// Only heart and coin templates change the sprite; any other template
						// keeps whatever name the sprite already has.
						if (contentItem.itemTemplate == ItemManager.instance.heartItem.itemTemplate)
						{
							sprite.spriteName = heartSpriteName;
						}
						else if (contentItem.itemTemplate == ItemManager.instance.coinItem.itemTemplate)
						{
							sprite.spriteName = diamondSpriteName;
						}
						
						// Copies the chosen sprite name into the button's normal sprite.
						UIButton spriteButton = sprite.GetComponent<UIButton>();

						if (spriteButton)
						{
							spriteButton.normalSprite = sprite.spriteName;
						}
					}
				}
			}

			foreach(UILabel label in labelItemCount)
			{
				if (label) label.text = (contentItem == null) ? string.Empty : contentItem.itemCount.ToString("N0");
			}
			
			// Whole days, truncated: 2.7 days gives 2, and anything under one day gives 0, shown
			// as the Today word.
			int daysOver = (int)(Clock.UtcNow - mailData.sentTime).TotalDays;
			string daysOverStr = daysOver > 0 ? daysOver.ToString("N0")+LocalizationManager.instance.Get("Word/Day") : LocalizationManager.instance.Get("Word/Today");

			foreach(UILabel label in labelReceived)
			{
				if (label) label.text = daysOverStr;
			}

			// Days left is expirationDay minus days elapsed, clamped at zero; with 7 and 2 it
			// shows "5", and with 7 and 9 it shows "0".
			string daysLeftStr = string.Format(LocalizationManager.instance.Get("Dialog/Mailbox/HeartContent"), Mathf.Max(0, MailManager.instance.expirationDay - daysOver).ToString("N0"));

			foreach(UILabel label in labelDaysLeft)
			{
				if (label) label.text = daysLeftStr;
			}

			// Paired with the Remove in ReleaseItem.
			if (contentItem != null) contentItem.onReceived.Add(OnReceivedContent);
		}

		protected override void ReleaseItem()
		{
			base.ReleaseItem();
			
			mailData.content.onReceived.Remove(OnReceivedContent);
		}

		private void OnReceivedContent(MailData data)
		{
			MailContentItem contentItem = mailData.content as MailContentItem;

			// A heart is handled only if flyHeart is assigned and the template matches; otherwise
			// the coin branch is tried.
			if (flyHeart && contentItem.itemTemplate == ItemManager.instance.heartItem.itemTemplate)
			{
				// Only below the heart maximum, the stored count is rewritten as the current count
				// minus the received amount; OnFinishedFlyHeart calls UpdateData again once the
				// flight ends.
				if (ItemManager.instance.heartItem.itemCount < ItemManager.instance.heartItem.itemTemplate.maxCount)
				{
					ItemManager.instance.heartItem.itemInstance.UpdateData("itemCount", ItemManager.instance.heartItem.itemCount-contentItem.itemCount);
				}

				invulnerable = true;
				
				flyHeart.source = flySource;
				
				// The flight coroutine runs on the list component, not on this item.
				mList.StartCoroutine(UIFlyTo.ProcessPlay(flyHeart, string.Empty, OnFinishedFlyHeart));
			}
			else if (flyCoin && contentItem.itemTemplate == ItemManager.instance.coinItem.itemTemplate)
			{
				// Unlike hearts, coins have no maximum check before the count is rewritten.
				ItemManager.instance.coinItem.itemInstance.UpdateData("itemCount", ItemManager.instance.coinItem.itemCount-contentItem.itemCount);
				
				invulnerable = true;
				
				flyCoin.source = flySource;
				
				mList.StartCoroutine(UIFlyTo.ProcessPlay(flyCoin, string.Empty, OnFinishedFlyCoin));
			}
		}

		private void OnFinishedFlyHeart(UIFlyTo flyTo)
		{
			ItemManager.instance.heartItem.itemInstance.UpdateData("itemCount");
		}

		private void OnFinishedFlyCoin(UIFlyTo flyTo)
		{
			ItemManager.instance.coinItem.itemInstance.UpdateData("itemCount");
		}
		
		public override void ReadContent()
		{
			UIDlgReadMail dlgReadMail = UIManager.instance.OpenDialog<UIDlgReadMail>(DialogType.ReadMail);
			dlgReadMail.mailData = mailData;
		}
	}
}
