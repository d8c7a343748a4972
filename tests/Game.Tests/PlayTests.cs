using System;
using System.Linq;
using Host;
using NorneFen.GGame;
using NorneFen.Util;
using PopStarArcade;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class PlayTests
	{
		internal static void WaitFor(Player player, Func<bool> done)
		{
			for(float time = 0f; !done() && time < 60f; time += 0.25f)
			{
				player.Run(0.25f);
			}
			Assert.True(done());
		}

		// A row of the board's colours, '.' where it is empty.
		static string Row(int row)
		{
			return string.Concat(Enumerable.Range(0, 10).Select(column => PSALogic.instance.GetCellInfo(row, column)).Select(cell => cell.isEmpty ? "." : cell.starType.ToString()));
		}

		static PSAFactors factors { get { return PSALogic.instance.gameFactors; } }

		// Taps the cell twice, as a player pops its group, and waits for the board to settle and the points to land.
		internal static void Pop(Player player, int row, int column)
		{
			player.Execute("click Cell(" + row + "," + column + ")");
			player.Execute("click Cell(" + row + "," + column + ")");
			WaitFor(player, () => !PSALogic.instance.gameGrid.isBusy && !PSALogic.instance.isPopping && GameCellScore.instanceCount == 0);
		}

		[Fact]
		public void APopScoresFiveTimesTheSquareTheBoardFallsAndShiftsAndTheStageLeadsToTheNext()
		{
			Player player = ItemTests.Stage(ItemTests.Menu(), ".5", "14", "143");

			// A lone cell does not select.
			player.Execute("click Cell(9,2)");
			Assert.Empty(PSALogic.instance.gameGrid.selectedCells);
			// The first tap selects the group and shows its size and points, the second pops it.
			player.Execute("click Cell(9,1)");
			Assert.Contains("Selection: \"2 / 20\"", player.Execute("show"));
			Assert.Equal(0, factors.score);
			player.Execute("click Cell(9,1)");
			WaitFor(player, () => factors.score == 20);
			// The star above falls into the gap.
			Assert.Equal("153.......", Row(9));
			Assert.Equal("1.........", Row(8));

			Pop(player, 9, 0);
			Assert.Equal(40, factors.score);
			// The emptied column is gone: the others shift left.
			Assert.Equal("53........", Row(9));

			// No group is left: two stars left give a bonus of 2000 - 200 * 2 * 2, and the score passes the target.
			WaitFor(player, () => Generic.topDialog is UIDlgStageResult);
			Assert.Equal(40 + 1200, factors.score);
			player.Execute("wait 10");
			// The selection's label has faded out.
			Assert.DoesNotContain("Selection:", player.Execute("show"));
			player.Execute("click Next");
			WaitFor(player, () => PSALogic.instance.status == GameLogicStatus.Playing);
			Assert.Equal(2, StageLogic.instance.stage);
			Assert.Equal(3000, factors.targetScore);
			Assert.Equal(1240, factors.score);
		}

		[Fact]
		public void AnAllClearPaysItsBonus()
		{
			Player player = ItemTests.Stage(ItemTests.Menu(), "11");

			Pop(player, 9, 0);
			WaitFor(player, () => Generic.topDialog is UIDlgStageResult);
			Assert.Equal(20 + 2500, factors.score);
		}

		[Fact]
		public void FailingTheTargetEndsTheGameAndGoesBackToTheMenu()
		{
			Player player = ItemTests.Stage(ItemTests.Menu(), "1123232");

			Pop(player, 9, 0);
			// Five stars left earn no bonus: 20 points miss the target of 1000.
			WaitFor(player, () => Generic.topDialog is UIDlgGameResult);
			Assert.Equal(20, factors.score);
			Assert.False(PSALogic.instance.gameSuccess);
			player.Execute("wait 10");
			player.Execute("click Close");
			WaitFor(player, () => Application.loadedLevelName == "MainMenu");
		}

		[Fact]
		public void PoppingTheLettersOfTheWordGivesACoin()
		{
			// A star and the letters of PSALogic.letters, one group of colour 1.
			Player player = ItemTests.Stage(ItemTests.Menu(), "1POPSTAR");

			Pop(player, 9, 0);
			WaitFor(player, () => PopStarArcade.ItemManager.instance.coinItem.itemCount == 10 + 1);
		}

		[Fact]
		public void ARainCellsGroupScoresTheRainsTimeLeftWhenTheStageEnds()
		{
			// Two cells give two seconds of rain at 100 points a second; the all clear ends it.
			Player player = ItemTests.Stage(ItemTests.Menu(), "1W");

			Pop(player, 9, 0);
			WaitFor(player, () => Generic.topDialog is UIDlgStageResult);
			int rain = factors.typedScores[(int)PSAScoreType.Weather];
			Assert.InRange(rain, 1, 2 * 100);
			Assert.Equal(20 + rain + 2500, factors.score);
		}

		[Fact]
		public void OneGroupOfTheMissionsColourAndCountAddsTheMissionsPoints()
		{
			// Ten of each colour in a row: a group as large as a mission asks, whichever colour it draws.
			Player player = ItemTests.Stage(ItemTests.Menu(), "1111111111", "2222222222", "3333333333", "4444444444", "5555555555");
			MissionData mission = MissionManager.instance.stageMission;

			Pop(player, 4 + mission.cellSubType, 0);
			// Both the score shown and the stage's predicted one.
			Assert.Equal(new[] { 5 * 10 * 10 + mission.score, 5 * 10 * 10 + mission.score }, new[] { factors.score, factors.finalScore });
		}
	}
}
