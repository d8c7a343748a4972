// The online jobs against the server stand-in, started by each test on a free loopback port, through real HTTP.
using System;
using System.Collections.Generic;
using System.IO;
using Host;
using NorneFen;
using NorneFen.Network;
using NorneFen.Notice;
using NorneFen.SNS;
using PopStarArcade;
using Server;
using UnityEngine;
using Xunit;
using ItemManager = PopStarArcade.ItemManager;

namespace Game.Tests
{
	/// <summary>
	/// xUnit makes a new instance of this class for each test, so every test starts its own server
	/// with its own data and Dispose stops it afterwards; no test sees another's users, mails or
	/// reports.
	/// </summary>
	public class ServerTests : IDisposable
	{
		private StandIn mServer = StartServer();

		public void Dispose()
		{
			// Stops whichever server mServer holds at the end. A test that swaps in a new server
			// stops the old one itself.
			mServer.Stop();
		}

		// The stand-in in this process, with a data file of its own (seeded with the given JSON).
		internal static StandIn StartServer(string data = null)
		{
			// The GUID in the file name gives each server its own data file in the temp folder.
			// With data null, no file is written before the server is created.
			string path = Path.Combine(Path.GetTempPath(), "game-server-" + Guid.NewGuid().ToString("N") + ".json");
			if(data != null)
			{
				File.WriteAllText(path, data);
			}
			StandIn server = new StandIn(path);
			// Port 0 lets the system choose a free port; tests read the chosen port back from the
			// url.
			server.Start(0);
			return server;
		}

		// A QQ login from the title, as the player with that id and friends, to the given server, until the SNS menu
		// is up or the login has failed.
		internal static Player LogIn(string url, string userId, string userData = null, params string[] friendIds)
		{
			// The user id and friends are put on the plugin before the login click, so the QQ
			// sign-in reports them as this player and friends.
			Player player = Session.Start(userData, new[] { "--server", url });
			U3dPlugin.instance.userId = userId;
			foreach(string friendId in friendIds)
			{
				U3dPlugin.instance.friends.Add(new JavaUser(friendId, "Friend " + friendId, ""));
			}
			player.Execute("click LoginQQ");
			// The wait ends on success or failure, so a failed login returns instead of hanging;
			// callers check LoginManager's status themselves.
			PlayTests.WaitFor(player, () => Application.loadedLevelName == "MainGate" || LoginManager.instance.status == LoginStatus.Failed);
			return player;
		}

		// A click on the dialog button labelled with that text key.
		private static void ClickButton(Player player, string key)
		{
			// The key is localized first because the button is clicked by its shown text; an empty
			// reply from Execute is required.
			Assert.Equal("", player.Execute("click " + LocalizationManager.instance.Get(key)));
		}

		internal static Store.DataValue Value(string data, DataAccessLevel access)
		{
			// The text is wrapped with time 1 and the given access level, and Access repeats the
			// same level as an int so the two always agree.
			return new Store.DataValue { Value = new DataStorageValue { time = 1, accessLevel = access, parsed = data }.ToString(), Access = (int)access };
		}

		[Fact]
		public void QQLoginSignsInOnTheServerAndDownloadsOwnAndFriendsData()
		{
			// The store is changed under its own lock before login, so both users exist when the
			// client downloads data.
			lock(mServer.store)
			{
				mServer.store.data.users["10001"] = new Store.User { data = { ["Greeting"] = Value("hello", DataAccessLevel.Private) } };
				mServer.store.data.users["20002"] = new Store.User { data = { ["Score"] = Value("1200", DataAccessLevel.PublicFriends), ["Secret"] = Value("x", DataAccessLevel.Private) } };
			}

			LogIn(mServer.url, "10001", null, "20002");

			Assert.Equal(LoginStatus.Done, LoginManager.instance.status);
			Assert.Equal(ClientStatus.LoggedIn, NetworkManager.instance.status);
			Assert.Equal("hello", SNSManager.instance.selfUser["Greeting"].parsed);
			Assert.Equal("1200", SNSManager.instance.GetFriend("20002")["Score"].parsed);
			// Secret is Private, so the friend's copy holds no valid Secret, while the
			// PublicFriends Score arrives.
			Assert.False(SNSManager.instance.GetFriend("20002")["Secret"].isValid);
		}

		[Fact]
		public void TheSnsCoinShopSellsItsPackForMoney()
		{
			Player player = LogIn(mServer.url, "10001");
			player.Execute("click CoinShop");

			string shown = player.Execute("show");
			Assert.Contains("Purchase/Price: \"￥10\"", shown);
			Assert.Contains("Purchase/labelCount: \"195\"", shown);
		}

		[Fact]
		public void LoginToAServerThatDoesNotAnswerEndsInTheErrorDialog()
		{
			// Port 0, where no server can listen.
			Player player = LogIn("http://127.0.0.1:0", "10001");

			Assert.Equal(LoginStatus.Failed, LoginManager.instance.status);
			Assert.Contains("登录失败：", player.Execute("show"));

			// With no network the QQ sign-in's own info fails at once, and does not stay loading.
			Application.internetReachability = NetworkReachability.NotReachable;
			// The reachability setting is static, so finally restores it even when an assert
			// fails; otherwise later tests would run offline.
			try
			{
				Session.Start(null, new[] { "--server", mServer.url }).Execute("click LoginQQ");
				Assert.Equal(Status.LoadInfoFailed, SNSManager.instance.status);
			}
			finally
			{
				Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			}
		}

		[Fact]
		public void CloudSaveLoadsOnAnotherMachine()
		{
			Player player = LogIn(mServer.url, "30003");
			ItemManager.instance.AddItem("retry", 3);
			PSADataManager.instance.gameData.stats.maxScore = 4321;
			PSADataManager.instance.gameData.SaveStats();
			player.Run(1f);

			// A second login starts a new session as the same user, so the item count and max
			// score must come back from the server.
			player = LogIn(mServer.url, "30003");

			Assert.Equal(3, ItemManager.instance.CountItem("retry"));
			Assert.Equal(4321, PSADataManager.instance.gameData.stats.maxScore);

			// A save whose first send finds the server down arrives with a retry, packetDelay later.
			int port = new Uri(mServer.url).Port;
			mServer.Stop();
			PSADataManager.instance.gameData.stats.maxScore = 5678;
			PSADataManager.instance.gameData.SaveStats();
			player.Run(1f);
			mServer.Start(port);
			// Ten seconds give the failed save time to be sent again after the server is back.
			player.Run(10f);

			LogIn(mServer.url, "30003");

			Assert.Equal(5678, PSADataManager.instance.gameData.stats.maxScore);
		}

		[Fact]
		public void CoinsSentFromTheNewMailDialogAreCountedListedReadAndClaimedAndAHeartDeleted()
		{
			lock(mServer.store)
			{
				// An existing heart mail from 30003 to 20002, so after the gift 20002 has two
				// mails, one from each sender.
				mServer.store.data.mails.Add(new Store.Mail { Name = "heart-1", ContentType = "Item", Status = 1, RecvDate = "2024-05-01 10:00:00", ReceiverType = "User",
					ReceiverId = "20002", SenderType = "User", SenderId = "30003", MailValue = "{\"Item\":\"heart\",\"ItemCount\":1,\"Message\":\"\"}" });
			}
			Player player = LogIn(mServer.url, "10001", null, "20002");
			ItemManager.instance.AddItem(ItemManager.instance.snsCoinItem.itemTemplate, 10);
			player.Execute("click " + NGUITools.GetHierarchy(Player.Find("Friend 20002")) + "/objectAppFriend/SendMail");
			player.Execute("click Gift");
			player.Execute("type inputItemCount 40");
			// The player holds 10 coins, so typing 40 is held to 10; sending 4 then leaves 6
			// coins.
			Assert.Contains("inputItemCount: input \"10\"", player.Execute("show"));
			player.Execute("type inputItemCount 4");
			player.Execute("type labelMessage for you");
			player.Execute("click Send");

			string shown = player.Execute("show");
			Assert.Contains("MainGate/Coins: \"6\"", shown);
			Assert.Matches("/labelTime: \"\\d\\d:\\d\\d:\\d\\d\"", shown);

			// Logging in as 20002 with both senders as friends lets the mailbox show each sender's
			// name.
			player = LogIn(mServer.url, "20002", null, "10001", "30003");
			Assert.Contains("MainGate/Mailbox/Count: \"2\"", player.Execute("show"));
			player.Execute("click Mailbox");
			shown = player.Execute("show");
			Assert.Contains("Mail(0,0)/Sender: \"Friend 30003\"", shown);
			Assert.Contains("Mail(1,0)/Sender: \"Friend 10001\"", shown);
			Assert.Contains("Mail(1,0)/Message: \"for you\"", shown);
			Assert.Contains("Mail(1,0)/Count: \"4\"", shown);
			player.Execute("click Mail(1,0)/Read");
			ClickButton(player, "Button/Receive");

			shown = player.Execute("show");
			// After claiming, the receiver shows the 4 coins, and the count drops from 2 to 1 as
			// the claimed mail leaves the list.
			Assert.Contains("MainGate/Coins: \"4\"", shown);
			Assert.Contains("MainGate/Mailbox/Count: \"1\"", shown);
			Assert.DoesNotContain("Mail(1,0)", shown);
			player.Execute("click Mail(0,0)/Read");
			ClickButton(player, "Button/Delete");
			Assert.DoesNotContain("Mail(0,0)", player.Execute("show"));
		}

		[Fact]
		public void NoticesFromTheDataFileAreCountedListedAndReadWithTheirHtml()
		{
			// Replaced by a server seeded from JSON, because these notices are read from its data
			// file.
			mServer.Stop();
			mServer = StartServer("{\"notices\": ["
				+ "{\"Seq\": 1, \"Id\": \"n1\", \"Time\": \"2020-01-01 00:00:00\", \"Subject\": \"Old\", \"Content\": \"<p>old</p>\"},"
				+ "{\"Seq\": 2, \"Id\": \"n2\", \"Time\": \"2099-01-01 00:00:00\", \"Subject\": \"New\", \"Content\": \"<b>Hello</b> player<br><a href='http://example.com/news'>News</a>\"}]}");
			Player player = LogIn(mServer.url, "10001");
			// Only one of the two notices is counted, the same one that shows the objectNew
			// marker.
			Assert.Contains("MainGate/Notices/Count: \"1\"", player.Execute("show"));
			player.Execute("click Notices");

			string shown = player.Execute("show");
			Assert.Contains("Notice(0,0)/labelSubject: \"New\"", shown);
			Assert.Contains("Notice(0,0)/objectNew/Label: \"新\"", shown);
			Assert.Contains("Notice(1,0)/labelSubject: \"Old\"", shown);
			Assert.DoesNotContain("Notice(1,0)/objectNew", shown);
			player.Execute("click Notice(0,0)");
			shown = player.Execute("show");
			// The HTML shows as plain text: tags are dropped, the br becomes a line break, and the
			// link is kept as a separate entry.
			Assert.Contains("UIDlgNoticeContent/html: \"Hello player\nNews\"", shown);
			Assert.Contains("UIDlgNoticeContent/html/News: link http://example.com/news", shown);
		}

		[Fact]
		public void StatisticsShowTheWorldRankFromStoredMaxScores()
		{
			lock(mServer.store)
			{
				// With stored scores 5000 and 100 and the player's 900, the player ranks 2 of 3,
				// shown as 2/3 and 66.7 %.
				mServer.store.data.users["40004"] = new Store.User { maxScore = 5000 };
				mServer.store.data.users["50005"] = new Store.User { maxScore = 100 };
			}
			Player player = LogIn(mServer.url, "10001");
			PSADataManager.instance.gameData.stats.maxScore = 900;
			Assert.Equal("", player.Execute("click Statistics"));

			Assert.Contains("UIDlgStatistics/worldRank: \"2/3 (66.7 %)\"", player.Execute("show"));
		}

		[Fact]
		public void TheServersTimeSetsTheClock()
		{
			LogIn(mServer.url, "10001");

			Assert.False(Clock.isSystemTime);
			// The clock now comes from the server, not the system; running locally, it is within a
			// minute of real UTC.
			Assert.InRange(Clock.UtcNow, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddMinutes(1));
		}

		[Fact]
		public void CrashReportsAreKept()
		{
			Player player = LogIn(mServer.url, "10001");
			Debug.LogException(new InvalidOperationException("the test's crash"));
			player.Run(1f);

			// Run(1f) gives the client time to send the report; exactly one must arrive.
			Dictionary<string, string> report = Assert.Single(mServer.store.data.reports);
			Assert.Equal("Exception", report["Type"]);
			Assert.Contains("the test's crash", report["Text"]);
		}

		[Fact]
		public void StatisticsUploadsAndLogCountsAreKeptWithTheirSignature()
		{
			Player player = LogIn(mServer.url, "10001");
			GameObject.Find("AlvaraHelper").SendMessage("PurchaseSuccessCallBack", "11|order-7|6.00|1700000000|ch|sub|sign|coin.sns");
			PHLogCount.instance.RequestLogCount("Item/retry", "UseItem", "FromDialog", 1, 2);
			EventStatistic events = new GameObject("EventStatistic").AddComponent<EventStatistic>();
			player.Run(0.1f);
			UploadUseItemRequest.StatsData used = new UploadUseItemRequest.StatsData { username = "10001", nickname = "Player", props_type = "hammer", props_amount = "1" };
			events.AddQueueJson(new EventStatistics<UploadUseItemRequest.StatsData>(used, 105, NetworkManager.instance.newPacketId, "10001").GetJson(), null);
			player.Run(1f);

			// The statistics are kept in the order sent, and each signature is 32 lowercase hex
			// characters.
			Assert.Equal(new[] { 101, 105 }, mServer.store.data.statistics.ConvertAll(s => (int)s["Type"]));
			Assert.All(mServer.store.data.statistics, s => Assert.Matches("^[0-9a-f]{32}$", (string)s["Sig"]));
			Assert.Equal("Item/retry", (string)Assert.Single(mServer.store.data.logCounts)["CountType"]);
		}

		[Fact]
		public void AnErrorReplyReachesTheCallerOnce()
		{
			Player player = LogIn(mServer.url, "10001");
			List<string> errors = new List<string>();
			NoticeManager.instance.onNoticeContent.Add((rq, rs) => errors.Add(rs.errorCode + " " + rs.errorString));
			NoticeManager.instance.RequestNoticeContent("no-such-notice", true);
			// Thirty seconds leave time for any repeat, so a single entry shows the error reached
			// the handler once, as its code and text.
			player.Run(30f);

			Assert.Equal(new[] { "SERVER NoNotice" }, errors);
		}
	}
}
