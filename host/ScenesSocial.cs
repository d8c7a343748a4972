// The SNS side of the scenes: the menu Title loads after a QQ or WeChat login ("MainGate") with the friends' ranking
// board, and the parts the invitation, game result (share) and boast dialogs' prefabs hold beyond their widget fields.
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void RegisterSocial()
		{
			EngineHost.RegisterScene("MainGate", MainGate);
			// The invitations: a row a friend, whose invitation (after a confirm) starts a day's countdown and flies a
			// coin to the dialog as its reward.
			UIDlgInvitation invitation = DialogPrefab<UIDlgInvitation>();
			Heading(invitation, "Button/Invitation");
			GameObject list = Build.Child(invitation.gameObject, "List");
			ScrollRoot(list);
			UIInvitationListItem item = Build.Child<UIInvitationListItem>(list, "Friend");
			DataLabel(item.gameObject, "Name", item, "friend.name");
			item.flySource = item.transform;
			item.flyFX = Build.Child<UIFlyTo>(item.gameObject, "CoinFlight");
			item.flyFX.gameObject.SetActive(false);
			item.flyFX.sprite = item.flyFX.gameObject.AddComponent<UISprite>();
			item.flyFX.target = invitation.transform;
			item.buttons = new[] { Button(item.gameObject, "Invite", "Button/Invite", item, "OnInvite") };
			ListGrid<UIInvitationList>(list, Build.Widgets(item)).sortDataName = "maxScore";
			// The game result's share: a button that takes the picture, then the four places to send it (or Close).
			UIDlgGameResult result = DialogPrefab<UIDlgGameResult>();
			result.buttonClose.closeDialog = true;
			Button(result.objectResult, "Share", "Button/Share", result, "OnClickShare");
			foreach(UIButton share in new[] { result.shareQQ, result.shareQQZone, result.shareWeiXin, result.shareWeiXinMoments })
			{
				share.transform.parent = result.objectShare.transform;
				Build.Label(share.gameObject, "Label", "Button/" + share.name);
			}
			// The boast over a friend passed: the two rows swap places, then Send or Close.
			UIDlgBoast boast = DialogPrefab<UIDlgBoast>();
			boast.objectSelf = Build.Child(boast.gameObject, "Self").transform;
			boast.objectOther = Build.Child(boast.gameObject, "Other").transform;
			Button(boast.selectBoast, "Send", "Button/Boast", boast, "OnClickSend");
			Button(boast.selectBoast, "Close", "Button/Close", boast, "OnClickClose");
		}

		// The menu's objects, in the SNS game type (diamonds held by the server), and the friends' ranking board.
		private static void MainGate()
		{
			GameObject root = Menu("MainGate", GameType.SNS);
			RankBoard(root);
			DialogButton(root, "Invitation", DialogPrefab<UIDlgInvitation>());
			root.SetActive(true);
		}

		// The board: a row a friend (self among them) by max score, best first; a friend playing the game gets a heart
		// or a mail, one who doesn't an invitation; the self row shows the world rank. Refresh asks the server again.
		static Rank RankBoard(GameObject parent)
		{
			GameObject board = Build.Child(parent, "Rank");
			UIDraggableCamera2 camera = ScrollRoot(board);
			RankItem item = Build.Child<RankItem>(board, "RankItem");
			item.gameObject.SetActive(false);
			DataLabel(item.gameObject, "Name", item, "friend.name");
			Build.Widgets(item);
			item.buttons = new[] {
				Button(item.objectAppFriend, "SendHeart", "Button/SendHeart", item, "OnSendHeart"),
				Button(item.objectAppFriend, "SendMail", "Button/SendMail", item, "OnSendMail"),
				Button(item.objectNoAppFriend, "Invite", "Button/Invite", item, "OnInvite")
			};
			Rank rank = ListGrid<Rank>(board, item);
			rank.draggableCamera = camera;
			rank.includeSelfUser = true;
			rank.sortDescend = true;
			rank.sortDataName = "maxScore";
			Button(board, "Refresh", "Button/Refresh", rank, "RefreshRank");
			Button(board, "InviteFriends", "Button/Invite", rank, "InviteOnClick");
			return rank;
		}
	}
}
