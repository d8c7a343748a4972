// The online side of the scenes: the menu's mailbox and notices with their counts, and the parts the mail and notice
// dialogs' prefabs hold beyond their widget fields (the lists and their rows, the new mail's gift, the notice's HTML).
using HTMLEngine.NGUI;
using NorneFen.Mail;
using NorneFen.Notice;
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void RegisterOnline()
		{
			// The mailbox: a row a mail with its sender, message, gift and age (no days left: the server keeps mail); Read
			// opens it, Receive claims the gift.
			PopStarArcade.UIDlgMailbox mailbox = (PopStarArcade.UIDlgMailbox)Dialog(typeof(PopStarArcade.UIDlgMailbox));
			Heading(mailbox, "Button/Mailbox");
			GameObject list = Build.Child(mailbox.gameObject, "List");
			ScrollRoot(list);
			PopStarArcade.UIMailListItem mail = Build.Widgets(Build.Child<PopStarArcade.UIMailListItem>(list, "Mail"));
			DataLabel(mail.gameObject, "Sender", mail, "mailData.sender.name");
			mail.labelMessage = new[] { Build.Child<UILabel>(mail.gameObject, "Message") };
			mail.spriteItem = new[] { Build.Child<UISprite>(mail.gameObject, "Gift") };
			mail.labelItemCount = new[] { Build.Child<UILabel>(mail.gameObject, "Count") };
			mail.labelReceived = new[] { Build.Child<UILabel>(mail.gameObject, "Sent") };
			Button(mail.gameObject, "Read", "Button/Read", mail, "ReadContent");
			Button(mail.gameObject, "Receive", "Button/Receive", mail, "ReceiveContent");
			mailbox.mailList = ListGrid<UIMailList>(list, mail);
			mailbox.mailList.refreshErrorKey = "Message/MailListError";
			Heading(DialogPrefab<UIDlgReadMail>(), "Button/Mailbox");
			// The new mail: a message and a switch between a heart and a count of coins.
			UIDlgNewMail newMail = DialogPrefab<UIDlgNewMail>();
			Heading(newMail, "Dialog/NewMail/Title");
			newMail.labelMessage.gameObject.AddComponent<UIInput>().label = newMail.labelMessage;
			newMail.toggleItem = Build.Child<UIToggleSlider>(newMail.objectItem, "Gift");
			Build.Label(newMail.toggleItem.gameObject, "Off", "Word/Heart");
			Build.Label(newMail.toggleItem.gameObject, "On", "Word/Coins");
			newMail.objectItemCount.transform.parent = newMail.objectItem.transform;
			newMail.inputItemCount.transform.parent = newMail.objectItemCount.transform;
			newMail.inputItemCount.onChange.Add(new EventDelegate(newMail, "OnChangeItemCount"));
			Button(newMail.gameObject, "Send", "Button/Send", newMail, "OnSend");
			// The notices: a row a notice, newest first, marked while new; a click reads it.
			UIDlgNoticeList notices = DialogPrefab<UIDlgNoticeList>();
			Heading(notices, "Button/Notices");
			list = Build.Child(notices.gameObject, "List");
			ScrollRoot(list);
			PopStarArcade.UINoticeListItem notice = Build.Widgets(Build.Child<PopStarArcade.UINoticeListItem>(list, "Notice"));
			notice.gameObject.AddComponent<BoxCollider>();
			Build.Label(notice.objectNew, "Label", "Word/New");
			notices.noticeList = ListGrid<UINoticeList>(list, notice);
			notices.noticeList.errorTitle = "Dialog/Error/Title";
			notices.noticeList.errorContent = "Message/NoticeListError";
			PopStarAracde.UIDlgNoticeContent content = DialogPrefab<PopStarAracde.UIDlgNoticeContent>();
			Heading(content, "Button/Notices");
			content.html = Build.Child<NGUIHTML>(content.gameObject, "html");
		}

		// The menu's mailbox and notices; on the SNS menu each with its count (mail not yet claimed, notices since the
		// last visit), which the managers ask of the server at login.
		static void OnlineMenu(GameObject root)
		{
			DialogButton(root, "Mailbox", DialogPrefab<PopStarArcade.UIDlgMailbox>());
			DialogButton(root, "Notices", DialogPrefab<UIDlgNoticeList>());
			if(root.GetComponent<GameTypeSelector>().gameType != GameType.SNS)
			{
				return;
			}
			DataLabel(root.transform.Find("Mailbox").gameObject, "Count", MailManager.instance, "unreceivedCount");
			DataLabel(root.transform.Find("Notices").gameObject, "Count", NoticeManager.instance, "newCount");
		}
	}
}
