// The social jobs: QQ and WeChat sign-in, the friends' ranking board, the in-game rank and its boasts, invitations and
// sharing, through the host's scenes against the server stand-in started by each test.
using System;
using System.Linq;
using Host;
using NorneFen;
using NorneFen.GGame;
using NorneFen.SNS;
using PopStarArcade;
using Server;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SocialTests : IDisposable
	{
		private StandIn mServer = ServerTests.StartServer();

		public void Dispose()
		{
			mServer.Stop();
		}

		// A player's best score of the week, as its cloud save keeps it on the server.
		private void Score(string userId, int score)
		{
			// The write holds the store's lock. The user entry is replaced whole, so the score,
			// readable by all, becomes that user's only saved value.
			lock(mServer.store)
			{
				mServer.store.data.users[userId] = new Store.User { data = { ["maxScore"] = ServerTests.Value(score.ToString(), DataAccessLevel.PublicAll) } };
			}
		}

		private Player Start(params string[] options)
		{
			// The server option comes first, then the test's own: Start("--user", "30003") gives
			// --server, the url, --user and 30003.
			return Session.Start(null, new[] { "--server", mServer.url }.Concat(options).ToArray());
		}

		// Gives the game up from its options, which ends it in its result.
		private static void GiveUp(Player player)
		{
			player.Execute("click Option");
			player.Execute("click GiveUp");
			player.Execute("click 是");
			// Waits until the result panel is active as well, not only until the result dialog is
			// on top.
			PlayTests.WaitFor(player, () => NorneFen.Util.Generic.topDialog is UIDlgGameResult && ((UIDlgGameResult)NorneFen.Util.Generic.topDialog).objectResult.activeSelf);
		}

		[Fact]
		public void QQLoginShowsTheFriendsBoardWithTheirScoresSelfAndWorldRank()
		{
			// With 1500 saved for friend 20002 before login, the board lists that friend first
			// with 1,500, then the player with a world rank label.
			Score("20002", 1500);
			Player player = ServerTests.LogIn(mServer.url, "10001", null, "20002");

			Assert.Equal("MainGate", Application.loadedLevelName);
			string shown = player.Execute("show");
			Assert.Contains("RankItem(0,0)/Name: \"Friend 20002\"", shown);
			Assert.Contains("RankItem(0,0)/labelScore: \"1,500\"", shown);
			Assert.Contains("RankItem(1,0)/Name: \"Player\"", shown);
			Assert.Contains("RankItem(1,0)/labelWorldRank: \"", shown);
		}

		[Fact]
		public void WeChatLoginAfterItsConfirmLoadsTheSnsMenu()
		{
			Player player = Start("--user", "30003");
			player.Execute("click LoginWeChat");
			// The confirm dialog must come before sign-in; afterwards, login must be done as
			// WeChat with the --user id and the game set to SNS mode.
			Assert.Contains("将使用微信登录，是否继续？", player.Execute("show"));
			player.Execute("click 继续");
			PlayTests.WaitFor(player, () => Application.loadedLevelName == "MainGate");

			Assert.Equal(LoginStatus.Done, LoginManager.instance.status);
			Assert.Equal("WeChat", SNSManager.instance.snsType);
			Assert.Equal("30003", SNSManager.instance.selfId);
			Assert.Equal(GameType.SNS, GameManager.instance.gameType);
		}

		[Fact]
		public void QQNotInstalledShowsItsDialogAndStaysOnTheTitle()
		{
			Player player = Start("--uninstalled", "QQ");
			player.Execute("click LoginQQ");
			// One second of running gives any scene load the chance to happen, so staying on Title
			// shows none did.
			player.Run(1f);

			Assert.Contains("UIDlgCommon/labelText: \"请先安装QQ。\"", player.Execute("show"));
			Assert.Equal("Title", Application.loadedLevelName);
			Assert.False(LoginManager.instance.isLoggedIn);
		}

		[Fact]
		public void ThePluginsReturnToTheTitleClearsTheLogin()
		{
			Player player = ServerTests.LogIn(mServer.url, "10001");
			// The sign-out comes from the plugin, not from a button; a second later the game must
			// be back on the title and offline.
			U3dPlugin.instance.SignOut();
			player.Run(1f);

			Assert.Equal("Title", Application.loadedLevelName);
			Assert.False(LoginManager.instance.isOnline);
		}

		[Fact]
		public void AFriendsScoreShowsOnTheOthersBoardRefreshedAndAHeartSentArrives()
		{
			Player player = ServerTests.LogIn(mServer.url, "10001", null, "20002");
			// Player 10001 saves a weekly best of 4321 through the game itself, and the second of
			// running lets the save reach the server.
			PSADataManager.instance.gameData.weekMaxScore = 4321;
			PSADataManager.instance.gameData.SaveWeekMaxScore();
			player.Run(1f);

			player = ServerTests.LogIn(mServer.url, "20002", null, "10001");
			Assert.Contains("RankItem(0,0)/labelScore: \"4,321\"", player.Execute("show"));
			// Score overwrites the saved 4321 with 5000 on the server, so the label changes only
			// if Refresh fetches again.
			Score("10001", 5000);
			player.Execute("click Refresh");
			Assert.Contains("RankItem(0,0)/labelScore: \"5,000\"", player.Execute("show"));
			// Sending a heart must confirm, disable the button and show its countdown as two-digit
			// hours, minutes and seconds.
			player.Execute("click RankItem(0,0)/objectAppFriend/SendHeart");
			string shown = player.Execute("show");
			Assert.Contains("体力已送给好友！", shown);
			Assert.Contains("RankItem(0,0)/objectAppFriend/SendHeart: button (disabled)", shown);
			Assert.Matches("RankItem\\(0,0\\)/labelTime: \"\\d\\d:\\d\\d:\\d\\d\"", shown);
			// The heart can be sent again once its cooldown has run out, also through its last second.
			RankItem rankItem = UnityEngine.Object.FindObjectOfType<RankItem>();
			// Backdating leaves 3 seconds of cooldown: with itemSendDelayMins at 60, the heart
			// counts as sent 59:57 ago. Five seconds of running crosses the end, and the newline
			// after button proves that "(disabled)" is gone.
			rankItem.friend.SetMailSentTime("Item", Clock.UtcNow - TimeSpan.FromMinutes(rankItem.itemSendDelayMins) + TimeSpan.FromSeconds(3));
			rankItem.RefreshItem();
			player.Run(5f);
			Assert.Contains("RankItem(0,0)/objectAppFriend/SendHeart: button\n", player.Execute("show"));

			// Back as 10001, the first mail must be the heart from 20002.
			player = ServerTests.LogIn(mServer.url, "10001", null, "20002");
			player.Execute("click Mailbox");
			shown = player.Execute("show");
			Assert.Contains("Mail(0,0)/Sender: \"Friend 20002\"", shown);
			Assert.Contains("Mail(0,0)/Gift: sprite Button_Heart_Take", shown);
		}

		[Fact]
		public void TheBoardsInviteSendsAnInvitation()
		{
			Player player = ServerTests.LogIn(mServer.url, "10001");
			player.Execute("click InviteFriends");

			Assert.Contains("UIDlgCommon/labelText: \"邀请已发送！\"", player.Execute("show"));
		}

		[Fact]
		public void AnInvitationCountsDownItsDayAndRewardsACoin()
		{
			Player player = ServerTests.LogIn(mServer.url, "10001", null, "20002");
			// The coin count before inviting, so the reward must be exactly one more.
			int coins = PopStarArcade.ItemManager.instance.coinItem.itemCount;
			player.Execute("click Invitation");
			player.Execute("click Friend(0,0)/Invite");
			player.Execute("click 发出邀请");
			player.Run(2f);

			string shown = player.Execute("show");
			Assert.Contains("Friend(0,0)/Invite: button (disabled)", shown);
			Assert.Matches("Friend\\(0,0\\)/labelTime: \"\\d\\d:\\d\\d:\\d\\d\"", shown);
			Assert.Equal(coins + 1, PopStarArcade.ItemManager.instance.coinItem.itemCount);

			// The friend can be invited again once the cooldown has run out, also through its last second.
			UIInvitationListItem item = UnityEngine.Object.FindObjectOfType<UIInvitationListItem>();
			// The same backdating as for hearts: 3 seconds of invitationDelayMins remain, and 5
			// seconds of running must enable Invite again.
			item.friend.SetMailSentTime("Invitation", Clock.UtcNow - TimeSpan.FromMinutes(item.invitationDelayMins) + TimeSpan.FromSeconds(3));
			item.RefreshItem();
			player.Run(5f);
			Assert.Contains("Friend(0,0)/Invite: button\n", player.Execute("show"));
		}

		[Fact]
		public void TheGameResultSharesToWeChatMoments()
		{
			Player player = ServerTests.LogIn(mServer.url, "10001");
			// Play reaches a stage and GiveUp its result, where Share starts.
			OptionTests.Play(player);
			GiveUp(player);
			player.Execute("click Share");
			player.Execute("click 朋友圈");

			Assert.Contains("UIDlgCommon/labelText: \"分享成功！\"", player.Execute("show"));
		}

		[Fact]
		public void TheInGameRankClimbsPastFriendsAndTheEndBoastsOncePerFriendPassed()
		{
			Score("20002", 5);
			Score("30003", 10);
			// A pop of 20 points, and groups left to play on.
			Player player = ItemTests.Stage(ServerTests.LogIn(mServer.url, "10001", null, "20002", "30003"), "11", "2233");
			RankInGame rank = UnityEngine.Object.FindObjectOfType<RankInGame>();
			// With friends at 5 and 10 and the player at 0, the player stands third, index 2.
			Assert.Equal(2, rank.selfIndex);

			PlayTests.Pop(player, 8, 0);
			// A pop of 20 points passes both friends, so the rank must climb to index 0.
			PlayTests.WaitFor(player, () => rank.selfIndex == 0);

			GiveUp(player);
			player.Execute("click UIDlgGameResult/objectResult/Close");
			// After the result closes, one boast appears per friend passed, 20002 first, then
			// 30003; each is closed before the next is awaited, and the game then returns to
			// MainGate.
			foreach(string friend in new[] { "Friend 20002", "Friend 30003" })
			{
				PlayTests.WaitFor(player, () => NorneFen.Util.Generic.topDialog is UIDlgBoast boast && boast.selectBoast.activeSelf);
				Assert.Contains("UIDlgBoast/labelOtherName: \"" + friend + "\"", player.Execute("show"));
				player.Execute("click UIDlgBoast/selectBoast/Close");
			}
			PlayTests.WaitFor(player, () => Application.loadedLevelName == "MainGate");
		}
	}
}
