// The item jobs, stand-alone: counts kept, hearts, the shops, exchange codes, the offer walls' free coins, and in play
// the item bar, the stage result's save and retry items, resurrection and resuming.
using System.IO;
using System.Linq;
using Host;
using NorneFen;
using NorneFen.GGame;
using NorneFen.Util;
using PopStarArcade;
using UnityEngine;
using Xunit;
using ItemManager = PopStarArcade.ItemManager;

namespace Game.Tests
{
	public class ItemTests
	{
		// Logs in stand-alone: the menu with 10 coins and 5 hearts.
		internal static Player Menu(string userData = null)
		{
			Player player = Session.Start(userData);
			player.Execute("click LoginSingle");
			return player;
		}

		// Plays from the menu's play button, past the tutorial, on a preset board (see Preset).
		internal static Player Stage(Player player, params string[] rows)
		{
			DataStorageManager.instance.SaveString(TutorialLogic.KEY_TutorialSkip, new AESCipher().Encrypt("Level_1"));
			player.Execute("click Play");
			PlayTests.WaitFor(player, () => PSALogic.instance && PSALogic.instance.status == GameLogicStatus.Intro);
			Preset(rows);
			Settle(player);
			return player;
		}

		// The board the next stage starts with, as the game lays out a preset one: rows from the top, '.' empty, 1-5 a
		// star of that colour, 'W' a rain cell and a letter of PSALogic.letters a cell of that letter, both of colour 1.
		static void Preset(params string[] rows)
		{
			PSALogic.instance.cellInfoValues = string.Concat(string.Concat(Enumerable.Repeat("", 10 - rows.Length).Concat(rows).Select(row => row.PadRight(10, '.'))).Select(Cell));
		}

		static string Cell(char c)
		{
			int letter = PSALogic.instance.letters.IndexOf(c);
			return c == '.' ? "0:-1/2:-1|" : c == 'W' ? "0:-1/6:1/1|" : letter >= 0 ? "0:-1/7:1/" + letter + "|" : "0:-1/5:" + c + "|";
		}

		static void Settle(Player player)
		{
			PlayTests.WaitFor(player, () => PSALogic.instance.status == GameLogicStatus.Playing && !PSALogic.instance.gameGrid.isBusy && !PSALogic.instance.isPopping && GameCellScore.instanceCount == 0);
		}

		static void Pop(Player player, int row, int column)
		{
			player.Execute("click Cell(" + row + "," + column + ")");
			player.Execute("click Cell(" + row + "," + column + ")");
		}

		static string Board()
		{
			return string.Concat(PSALogic.instance.gameGrid.dataArray.Cast<PSACellInfo>().Select(cell => cell.isEmpty ? "." : cell.starType.ToString()));
		}

		static int score { get { return PSALogic.instance.gameFactors.score; } }

		static int coins { get { return ItemManager.instance.coinItem.itemCount; } }

		static int hearts { get { return ItemManager.instance.heartItem.itemCount; } }

		[Fact]
		public void EnoughCoinsBuyAnItemAndTheCountsAreKeptForTheNextStart()
		{
			Player player = Menu();
			Assert.Contains("MainMenu/Coins: \"10\"", player.Execute("show"));

			player.Execute("click HeartShop");
			player.Execute("click Purchase");

			Assert.Equal(new[] { 0, 6 }, new[] { coins, hearts });
			player.Execute("quit");
			string shown = Menu(EngineHost.persistentDataPath).Execute("show");
			Assert.True(PlayerPrefs.HasKey(DataStoragePlayerPrefs.MakeKey(PSAGameData.KEY_Item)));
			Assert.Contains("MainMenu/Coins: \"0\"", shown);
			Assert.Contains("MainMenu/Hearts: \"6\"", shown);
		}

		[Fact]
		public void TooFewCoinsOpenTheCoinShopAndBuyNothing()
		{
			Player player = Menu();

			player.Execute("click HeartShop");
			player.Execute("click Purchase");
			player.Execute("click HeartShop");
			player.Execute("click Purchase");

			Assert.Equal(new[] { 0, 6 }, new[] { coins, hearts });
			Assert.Contains("Purchase/Price: \"￥10\"", player.Execute("show"));
		}

		[Fact]
		public void AnUnpaidCoinPurchaseGivesNothing()
		{
			Player player = Menu();

			player.Execute("click CoinShop");
			player.Execute("click ￥10");
			Assert.Equal(10, coins);
			// The shop is left open and answers again.
			player.Execute("click UIDlgPurchaseItem/buttonClose");
			player.Execute("click BuyCoins");
			player.Execute("click Purchase");

			Assert.Equal(10, coins);
		}

		[Fact]
		public void APaidCoinPurchaseGivesThePackFromTheCatalogue()
		{
			Player player = Menu();
			U3dPlugin.instance.payPurchases = true;

			player.Execute("click CoinShop");
			player.Execute("click ￥10");

			Assert.Equal(10 + 195, coins);
		}

		[Fact]
		public void AnExchangeCodeAddsItsCoinsOnce()
		{
			Player player = Menu();
			player.Execute("click ExchangeCode");
			Assert.Equal(10, coins);

			U3dPlugin.instance.validCDKeys["PSA-50"] = 50;
			U3dPlugin.instance.enteredCDKey = "PSA-50";
			player.Execute("click ExchangeCode");
			player.Execute("click ExchangeCode");

			Assert.Equal(60, coins);
		}

		[Fact]
		public void OfferWallPointsAreAddedOnGetCoinsAndTheFileIsReset()
		{
			Player player = Menu();
			player.Execute("click GetCoins");
			Assert.Equal(10, coins);

			// The Java side reports the walls it runs; then points are earned on one of them.
			GameObject.Find("AlvaraOffterWallManager").SendMessage("getOffterWallStatus", "1-wanpu");
			WapsManagerUnity.GivePoints(25);
			player.Run(31f);
			player.Execute("click GetCoins");

			// GetCion credits a random one of the coin items.
			Assert.Equal(35, ItemManager.instance.singleCoinItem.itemCount + ItemManager.instance.snsCoinItem.itemCount);
			Assert.Equal("0", File.ReadAllText(FileData.SaveDataPath(FileData.FILE_SAVEDATA)));
		}

		[Fact]
		public void NoHeartOpensTheHeartShopAndHeartsComeBackOverTime()
		{
			Player player = Menu();
			ItemManager.instance.heartItem.itemCount = 0;

			player.Execute("click Play");
			Assert.Contains("UIDlgPurchaseItem/spriteItem: sprite Item_heart", player.Execute("show"));
			player.Execute("click Purchase");
			Assert.Equal(new[] { 0, 1 }, new[] { coins, hearts });

			// Two periods of ten minutes since the clock started give two hearts.
			ItemManager.instance.heart.startTime = Clock.UtcNow.AddMinutes(-25);
			player.Run(0.1f);
			Assert.Equal(3, hearts);
		}

		//--------------------------------------
		// In play

		[Fact]
		public void TheItemBarUndoesShufflesHammersAndPaints()
		{
			// Nine of twelve stars of one colour: however the shuffle lays them out, and after the hammer and the paint
			// take one each, two of them touch, so the stage plays on.
			Player player = Stage(Menu(), "1111", "1221", "1131");
			string start = Board();
			Pop(player, 8, 1);
			Settle(player);

			player.Execute("click Item(0,0)");
			player.Execute("click Cancel");
			Assert.Equal(1, ItemManager.instance.undoItem.itemCount);
			player.Execute("click Item(0,0)");
			player.Execute("click Confirm");
			Settle(player);
			Assert.Equal(start, Board());
			Assert.Equal(0, score);

			player.Execute("click Item(0,1)");
			player.Execute("click Confirm");
			Settle(player);
			Assert.Equal(start.OrderBy(c => c), Board().OrderBy(c => c));

			string before = Board();
			player.Execute("click Item(0,2)");
			// The cursor follows the touch to the cell the hammer is for.
			PSACellCursor cursor = Resources.FindObjectsOfTypeAll(typeof(PSACellCursor)).Cast<PSACellCursor>().First(c => c.mover);
			PSAGrid grid = PSALogic.instance.gameGrid;
			PSACellInfo target = Enumerable.Range(0, grid.rows * grid.columns).Select(i => grid.GetCellInfo(i / grid.columns, i % grid.columns))
				.First(c => c != null && !c.isEmpty && (c.row != cursor.row || c.column != cursor.column));
			player.Execute("press Cell(" + target.row + "," + target.column + ")");
			player.Execute("release Cell(" + target.row + "," + target.column + ")");
			Assert.Equal(new[] { target.row, target.column }, new[] { cursor.row, cursor.column });
			player.Execute("click Confirm");
			Settle(player);
			Assert.Equal(before.Count(c => c != '.') - 1, Board().Count(c => c != '.'));
			Assert.Equal(0, score);

			before = Board();
			player.Execute("click Item(0,3)");
			player.Execute("click Confirm");
			player.Execute("click Star5");
			Settle(player);
			Assert.Equal(1, Board().Zip(before, (a, b) => a != b).Count(changed => changed));
			Assert.Contains('5', Board());

			// An item that is out opens the coin shop.
			player.Execute("click Item(0,1)");
			Assert.True(Generic.topDialog is UIDlgPurchaseCoin);
			Assert.Equal(new[] { 0, 0, 0, 0 }, ItemManager.instance.GetItemTemplates(ItemType.Game).Select(t => ItemManager.instance.CountItem(t)));
		}

		[Fact]
		public void TheSaveItemAtAStageResultLetsLoadContinueFromTheNextStage()
		{
			Player player = Stage(Menu(), "11");
			ItemManager.instance.coinItem.itemCount = 50;
			Pop(player, 9, 0);
			PlayTests.WaitFor(player, () => Generic.topDialog is UIDlgStageResult);

			player.Execute("click Save");
			Assert.True(Generic.topDialog is UIDlgUseItem);
			player.Execute("click 是");
			Assert.Equal(30, coins);
			Assert.Equal(0, ItemManager.instance.saveItem.itemCount);

			player.Execute("quit");
			player = Menu(EngineHost.persistentDataPath);
			player.Execute("click Load");
			// Loading over the game left mid-play asks first.
			player.Execute("click 确定");
			PlayTests.WaitFor(player, () => PSALogic.instance && PSALogic.instance.status == GameLogicStatus.Playing);
			Assert.Equal(2, StageLogic.instance.stage);
			Assert.Equal(2520, score);
		}

		[Fact]
		public void TheRetryItemAtAStageResultReplaysTheStageFromItsStartScore()
		{
			Player player = Stage(Menu(), "11");
			Pop(player, 9, 0);
			PlayTests.WaitFor(player, () => Generic.topDialog is UIDlgStageResult);

			// No retry item and too few coins: the coin shop, which stays open in play after an unpaid purchase.
			player.Execute("click Retry");
			player.Execute("click 是");
			player.Execute("click ￥10");
			Assert.True(Generic.topDialog is UIDlgPurchaseItem);
			player.Execute("click UIDlgPurchaseItem/buttonClose");
			ItemManager.instance.retryItem.itemCount = 1;
			player.Execute("click 是");
			Settle(player);

			Assert.Equal(new[] { 1, 0, 0 }, new[] { StageLogic.instance.stage, score, ItemManager.instance.retryItem.itemCount });
			Assert.Equal(10, coins);
		}

		[Fact]
		public void AFailedStageIsResurrectedWithCoinsOrEndedOnExit()
		{
			Player player = Stage(Menu(), "1123232");
			Pop(player, 9, 0);
			PlayTests.WaitFor(player, () => Generic.topDialog is UIDlgGameResult);
			player.Execute("wait 10");
			player.Execute("click Retry");
			Assert.Contains("UIDlgResurrection/labelCoin: \"30\"", player.Execute("show"));

			// Too few coins: the coin shop.
			player.Execute("click Resurrect");
			Assert.True(Generic.topDialog is UIDlgPurchaseCoin);
			player.Execute("click UIDlgPurchaseCoin/buttonClose");
			ItemManager.instance.coinItem.itemCount = 40;
			Preset("1123232");
			player.Execute("click Resurrect");
			Settle(player);
			Assert.Equal(new[] { 10, 1, 0 }, new[] { coins, StageLogic.instance.stage, score });

			// Exit ends the game: its result, then the menu.
			Pop(player, 9, 0);
			PlayTests.WaitFor(player, () => Generic.topDialog is UIDlgGameResult);
			player.Execute("wait 10");
			player.Execute("click Retry");
			player.Execute("click UIDlgResurrection/buttonClose");
			player.Execute("click 确定");
			PlayTests.WaitFor(player, () => Generic.topDialog is UIDlgGameResult);
			player.Execute("wait 10");
			player.Execute("click Close");
			PlayTests.WaitFor(player, () => Application.loadedLevelName == "MainMenu");
		}

		[Fact]
		public void AGameLeftMidStageResumesWithItsBoard()
		{
			Player player = Stage(Menu(), "11.3", "2234", "1143");
			Pop(player, 9, 0);
			Settle(player);
			string board = Board();

			player.Execute("quit");
			player = Menu(EngineHost.persistentDataPath);
			player.Execute("click Resume");
			Settle(player);

			Assert.Equal(board, Board());
			Assert.Equal(20, score);
		}
	}
}
