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
		// Logs in stand-alone, past the first stage's tutorial, plays from the menu's play button and lays out the first
		// stage's board as the game lays out a preset one: rows from the top, '.' empty, 1-5 a star's colour.
		static Player StartStage(params string[] rows)
		{
			Player player = Session.Start();
			player.Execute("click LoginSingle");
			NorneFen.DataStorageManager.instance.SaveString(TutorialLogic.KEY_TutorialSkip, new AESCipher().Encrypt("Level_1"));
			player.Execute("click Play");
			WaitFor(player, () => PSALogic.instance && PSALogic.instance.status == GameLogicStatus.Intro);
			PSALogic.instance.cellInfoValues = string.Concat(string.Concat(rows).Select(c => c == '.' ? "0:-1/2:-1|" : "0:-1/5:" + c + "|"));
			WaitFor(player, () => PSALogic.instance.status == GameLogicStatus.Playing && !PSALogic.instance.gameGrid.isBusy);
			return player;
		}

		internal static void WaitFor(Player player, Func<bool> done)
		{
			for(float time = 0f; !done() && time < 60f; time += 0.25f)
			{
				player.Run(0.25f);
			}
			Assert.True(done());
		}

		static string[] Empty(int count)
		{
			return Enumerable.Repeat("..........", count).ToArray();
		}

		// A row of the board's colours, '.' where it is empty.
		static string Row(int row)
		{
			return string.Concat(Enumerable.Range(0, 10).Select(column => PSALogic.instance.GetCellInfo(row, column)).Select(cell => cell.isEmpty ? "." : cell.starType.ToString()));
		}

		static PSAFactors factors { get { return PSALogic.instance.gameFactors; } }

		// Taps the cell twice, as a player pops its group, and waits for the board to settle and the points to land.
		static void Pop(Player player, int row, int column)
		{
			player.Execute("click Cell(" + row + "," + column + ")");
			player.Execute("click Cell(" + row + "," + column + ")");
			WaitFor(player, () => !PSALogic.instance.gameGrid.isBusy && !PSALogic.instance.isPopping && GameCellScore.instanceCount == 0);
		}

		[Fact]
		public void APopScoresFiveTimesTheSquareTheBoardFallsAndShiftsAndTheStageLeadsToTheNext()
		{
			Player player = StartStage(Empty(7).Concat(new[] { ".5........", "14........", "143......." }).ToArray());

			// A lone cell does not select.
			player.Execute("click Cell(9,2)");
			Assert.Empty(PSALogic.instance.gameGrid.selectedCells);
			// The first tap selects the group and shows its size and points, the second pops it.
			player.Execute("click Cell(9,1)");
			Assert.Contains("selection 2 / 20", player.Execute("show"));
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
			player.Execute("click Next");
			WaitFor(player, () => PSALogic.instance.status == GameLogicStatus.Playing);
			Assert.Equal(2, StageLogic.instance.stage);
			Assert.Equal(3000, factors.targetScore);
			Assert.Equal(1240, factors.score);
		}

		[Fact]
		public void AnAllClearPaysItsBonus()
		{
			Player player = StartStage(Empty(9).Concat(new[] { "11........" }).ToArray());

			Pop(player, 9, 0);
			WaitFor(player, () => Generic.topDialog is UIDlgStageResult);
			Assert.Equal(20 + 2500, factors.score);
		}

		[Fact]
		public void FailingTheTargetEndsTheGameAndGoesBackToTheMenu()
		{
			Player player = StartStage(Empty(9).Concat(new[] { "1123232..." }).ToArray());

			Pop(player, 9, 0);
			// Five stars left earn no bonus: 20 points miss the target of 1000.
			WaitFor(player, () => Generic.topDialog is UIDlgGameResult);
			Assert.Equal(20, factors.score);
			Assert.False(PSALogic.instance.gameSuccess);
			player.Execute("wait 10");
			player.Execute("click Close");
			WaitFor(player, () => Application.loadedLevelName == "MainMenu");
		}
	}
}
