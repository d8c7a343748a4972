using System.IO;
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The framework's own jobs, each from its scene as `--scene NAME` starts it.
	public class FrameworkTests
	{
		static Host.Player Start(params string[] args)
		{
			return Session.Start(null, args);
		}

		[Fact]
		public void GridTestFillsScrollsAndSwapsTwoItemsByDragAndDrop()
		{
			Host.Player player = Start("--scene", "UIGridTest");
			Assert.Contains("Item(6,0): item", player.Execute("show"));
			GameObject first = GameObject.Find("Item(0,0)");

			player.Execute("drag Item(0,0) 0 -200");
			Assert.Equal("Item(1,0)", first.name);
			Assert.Equal(-200f, first.transform.localPosition.y, 1);
			string shown = player.Execute("show");
			Assert.True(shown.IndexOf("Item(1,0)") < shown.IndexOf("Item(0,0)"));

			player.Execute("drag Background 0 1000");
			shown = player.Execute("show");
			Assert.Contains("Item(11,0): item", shown);
			Assert.DoesNotContain("Item(0,0)", shown);
		}

		[Fact]
		public void DebugPanelsShowTheClockTheFrameRateAndTheGridsTimings()
		{
			Host.Player player = Start("--scene", "UIGridTest");
			EngineHost.debugBuild = true;
			player.Execute("wait 1");

			string shown = player.Execute("show");
			Assert.Matches("UIGridTest/Clock: \"\\d\\d:\\d\\d:\\d\\d\"", shown);
			Assert.Contains("UIGridTest/FPS: \"30\"", shown);
			Assert.Contains("gui \"Performance Timer\n\"", shown);
			Assert.Contains("gui \"UIGrid.InitList - ", shown);
		}

		[Fact]
		public void FileBrowserListsTheFolderOpensASubfolderAndPicksAFile()
		{
			string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "game-tests-" + System.Guid.NewGuid().ToString("N"))).FullName;
			Directory.CreateDirectory(Path.Combine(folder, "sub"));
			File.WriteAllText(Path.Combine(folder, "a.txt"), "a");
			File.WriteAllText(Path.Combine(folder, "sub", "b.txt"), "b");
			Host.Player player = Start("--scene", "UIDlgFile", "--folder", folder);
			string shown = player.Execute("show");
			Assert.Contains("UIDlgFile/Path: \"" + folder + "\"", shown);
			Assert.Contains("/Name: \"sub/\"", shown);
			Assert.Contains("/Name: \"a.txt\"", shown);

			player.Execute("click sub/");
			shown = player.Execute("show");
			Assert.Contains("UIDlgFile/Path: \"" + Path.Combine(folder, "sub") + "\"", shown);
			Assert.Contains("File(1,0)/Name: \"b.txt\"", shown);
			Assert.DoesNotContain("a.txt", shown);

			player.Execute("click b.txt");
			Assert.Contains("File(1,0)/Selection: sprite Selected", player.Execute("show"));
			Assert.Equal("b.txt", Object.FindObjectOfType<UIFileList>().selectedFile.fileInfo.Name);
		}

		[Fact]
		public void GdkSumsLinkedStatsAddsEquippedOptionsAndRunsAndStopsAnAction()
		{
			Host.Player player = Start("--scene", "GDK");
			Assert.Contains("GDK/Points/maxHp: \"5\"", player.Execute("show"));

			player.Execute("click Link");
			Assert.Contains("GDK/Points/maxHp: \"7\"", player.Execute("show"));
			player.Execute("click Equip");
			Assert.Contains("GDK/Points/maxAp: \"11\"", player.Execute("show"));
			player.Execute("click Unequip");
			Assert.Contains("GDK/Points/maxAp: \"7\"", player.Execute("show"));
			player.Execute("click Unlink");
			Assert.Contains("GDK/Points/maxAp: \"5\"", player.Execute("show"));

			player.Execute("click Attack");
			Assert.Contains("GDK/Actions/State: \"executing False, stop requested False, stopping False\"", player.Execute("show"));
			player.Execute("click Stop");
			Assert.Contains("GDK/Actions/State: \"executing False, stop requested True, stopping False\"", player.Execute("show"));
		}

		[Fact]
		public void LogicTesterEntersAStatusThatTheVisualiserShows()
		{
			Host.Player player = Start("--scene", "LogicTester");
			string shown = player.Execute("show");
			Assert.Contains("gui \"PopStarArcade.StageLogic[P]\"\ngui \"<Option>\"", shown);
			Assert.Contains("gui \"PopStarArcade.PSALogic", shown);

			player.Execute("type Status WaitInput");
			player.Execute("click EnterStatus");
			Assert.Equal(StageLogicStatus.WaitInput, StageLogic.instance.status);
			Assert.Contains("gui \"[<WaitInput>]\"", player.Execute("show"));
		}

		[Fact]
		public void GameSerializerLoadsStagesAndSavesLoadsAndClearsTheGame()
		{
			Host.Player player = Start("--scene", "GameSerializer");
			player.Execute("click Stage 1");
			Assert.Contains("GameSerializer/Potion/Count: \"3\"", player.Execute("show"));
			player.Execute("click SaveGame");
			player.Execute("click HasSave");
			Assert.Contains("GameSerializer/HasSaveGame: \"True\"", player.Execute("show"));

			player.Execute("click Stage 2");
			Assert.Contains("GameSerializer/Potion/Count: \"0\"", player.Execute("show"));
			player.Execute("click LoadGame");
			player.Execute("click HasSave");
			string shown = player.Execute("show");
			Assert.Contains("GameSerializer/Potion/Count: \"3\"", shown);
			Assert.Contains("GameSerializer/HasSaveGame: \"False\"", shown);

			player.Execute("click SaveGame");
			player.Execute("click ClearSaveGame");
			player.Execute("click HasSave");
			Assert.Contains("GameSerializer/HasSaveGame: \"False\"", player.Execute("show"));
		}

		[Fact]
		public void DemoScriptEnablesOneOfferWallAtATime()
		{
			Host.Player player = Start("--scene", "DemoScript");
			Assert.Contains("gui \"youmi\"", player.Execute("show"));

			player.Execute("click youmi");
			Assert.Contains("DemoScript: offer walls on: YouMiManagerUnity\n", player.Execute("show"));
			player.Execute("click dianru");
			Assert.Contains("DemoScript: offer walls on: DianRuManagerUnity\n", player.Execute("show"));
		}
	}
}
