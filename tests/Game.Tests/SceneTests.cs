// The jobs that stand on what the start sets up as a scene, a prefab or the phone would, each from the start's options
// and commands.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using NorneFen;
using NorneFen.GGame;
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Each test starts a game session from command-line options, or reaches a stage through
	/// ItemTests.Menu and OptionTests.Play, and drives it with text commands such as click, drag,
	/// press, type and wait. It then checks the text that show returns or the live objects found by
	/// type. Play gives a player already in a stage, and Errors collects what a run of commands
	/// logs.
	/// </summary>
	public class SceneTests
	{
		// The first stage in play from the menu, the tutorial seen unless asked for.
		static Player Play(bool tutorial)
		{
			// The tutorial flag passes straight to OptionTests.Play: the tutorial test passes true
			// and walks through it, and the others pass false.
			Player player = ItemTests.Menu();
			OptionTests.Play(player, tutorial);
			return player;
		}

		// What the commands log as errors or exceptions.
		static List<string> Errors(Player player, params string[] commands)
		{
			List<string> errors = new List<string>();
			// The callback is set before the first command so everything logged while the commands
			// run is caught; only Error and Exception entries are kept, so warnings leave the list
			// empty.
			Application.RegisterLogCallback((text, stackTrace, type) => { if(type == LogType.Exception || type == LogType.Error) errors.Add(text); });
			foreach(string command in commands)
			{
				player.Execute(command);
			}
			// Clearing the callback stops later commands from adding to a list that has already
			// been returned.
			Application.RegisterLogCallback(null);
			return errors;
		}

		[Fact]
		public void AClickOnWhatAnOpenDialogCoversChangesNothing()
		{
			Player player = Session.Start(null, new[] { "--uninstalled", "QQ" });
			// With QQ marked uninstalled, this click opens a dialog over the title.
			player.Execute("click LoginQQ");
			string shown = player.Execute("show");
			Assert.Contains("\"未安装QQ\"", shown);

			// This button lies under the open dialog, so the show text must stay identical to the
			// one taken before the click.
			player.Execute("click LoginWeChat");
			Assert.Equal(shown, player.Execute("show"));
		}

		[Fact]
		public void AfterTheTutorialTheMissionAndTheCellsAreBackUnderTheBoardsCells()
		{
			Player player = Play(true);
			// Each of at most 80 rounds waits one second, then clicks the parent of the tutorial's
			// input proxy if one exists, or else the continue prompt; the loop ends once the
			// tutorial dialog is no longer on top.
			for(int step = 0; step < 80 && NorneFen.Util.Generic.topDialog is UITutorialDialog; step++)
			{
				player.Execute("wait 1");
				TutorialInputProxy proxy = Object.FindObjectsOfType<TutorialInputProxy>().FirstOrDefault();
				player.Execute(proxy ? "click " + proxy.transform.parent.name : "click 点击屏幕继续");
			}
			// If 80 rounds were not enough, the tutorial is still on top and the test fails here,
			// before the board checks.
			Assert.False(NorneFen.Util.Generic.topDialog is UITutorialDialog);
			Assert.Contains("GamePlay/Board/Cells/Mission/labelScore", player.Execute("show"));
			// Every cell's parent must have the board's Cells path, so no cell stays under another
			// object after the tutorial.
			Assert.All(Object.FindObjectsOfType<PSACell>(), cell => Assert.Equal("GamePlay/Board/Cells", NGUITools.GetHierarchy(cell.transform.parent.gameObject)));
		}

		[Fact]
		public void AListDraggedPastEitherEndSpringsBack()
		{
			Player player = Session.Start(null, new[] { "--scene", "UIGridTest" });
			// Both drags go far past the list's ends; after each three-second wait, the list must
			// rest with row 99 shown at one end and row 0 at the other.
			player.Execute("drag Background 0 30000");
			player.Execute("wait 3");
			Assert.Contains("Item(99,0): item", player.Execute("show"));

			player.Execute("drag Background 0 -30000");
			player.Execute("wait 3");
			Assert.Contains("Item(0,0): item", player.Execute("show"));
		}

		[Fact]
		public void TheFileBrowserPreviewsAPngAndItsCloseButtonCloses()
		{
			// A fresh folder named with a new Guid, so the browser lists only the file written
			// below.
			string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "game-tests-" + System.Guid.NewGuid().ToString("N"))).FullName;
			// A PNG's signature and header: 4 x 2 pixels.
			File.WriteAllBytes(Path.Combine(folder, "a.png"), new byte[] { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 4, 0, 0, 0, 2 });
			Player player = Session.Start(null, new[] { "--scene", "UIDlgFile", "--folder", folder });
			// Single throws unless exactly one item has fileInfo, the PNG, and that item's preview
			// texture must be set.
			Assert.True(Object.FindObjectsOfType<UIFileItem>().Single(item => item.fileInfo != null).textureFile.mainTexture);

			player.Execute("click buttonClose");
			// The dialog's Path node is gone from show once the close has taken effect.
			Assert.DoesNotContain("UIDlgFile/Path", player.Execute("show"));
		}

		[Fact]
		public void WithTheOfferWallsSettingTheMenuShowsFreeCoinsWhoseClickOpensTheWall()
		{
			Player player = Session.Start(null, new[] { "--offerwalls", "1-wanpu" });
			player.Execute("click LoginSingle");
			Assert.Contains("MainMenu/OfferWalls/FreeCoins: button", player.Execute("show"));

			Assert.Empty(Errors(player, "click FreeCoins"));
			// The click must log no error and leave the wall manager active.
			Assert.True(WapsManagerUnity.isActive);

			// A status that turns the walls on but names none still shows the button, whose click does nothing.
			player = Session.Start(null, new[] { "--offerwalls", "1" });
			player.Execute("click LoginSingle");
			// Only the absence of logged errors is checked here.
			Assert.Empty(Errors(player, "click FreeCoins"));
		}

		[Fact]
		public void TheDebugOptionDrawsThePerformanceTimer()
		{
			// With the debug option, show lists the timer as a gui entry whose text ends in a
			// newline.
			Assert.Contains("gui \"Performance Timer\n\"", Session.Start(null, new[] { "--scene", "UIGridTest", "--debug" }).Execute("show"));
		}

		[Fact]
		public void AFingerHeldOnTheBackgroundInTheRainScoresOnlyWhileHeld()
		{
			Player player = Play(false);
			// Thirty seconds of rain: with no touch, two seconds must add nothing to the weather
			// score; holding a press on the background for two more must raise it above zero.
			GameFXManager.instance.PlayWeather(WeatherEffect.Rain, 30f, false);
			player.Execute("wait 2");
			Assert.Equal(0, GameFXManager.instance.weatherScore);

			player.Execute("press Background");
			player.Execute("wait 2");
			Assert.True(GameFXManager.instance.weatherScore > 0);
		}

		[Fact]
		public void TheAdminToolsEmptyOrNonNumericFieldsChangeNothing()
		{
			Player player = Play(false);
			player.Execute("click Admin");
			// The coin field gets text that is not a number and the stage field stays empty, so
			// neither button may log an error, and the stage stays 1.
			player.Execute("type CoinCount x");
			Assert.Empty(Errors(player, "click SetCoins", "click SetStage"));
			Assert.Equal(1, StageLogic.instance.stage);
		}

		[Fact]
		public void ShowMarksWeatherCellsApartFromLetters()
		{
			Player player = Play(false);
			// The first cell that has any weather; First throws if the stage has none.
			PSACellInfo weather = PSALogic.instance.gameGrid.dataArray.Cast<PSACellInfo>().First(cell => cell.weather != WeatherEffect.None);
			// The line after the one starting with "board " holds row 0, so a cell in row 2 is
			// found three lines after it.
			string row = player.Execute("show").Split('\n').SkipWhile(line => !line.StartsWith("board ")).ElementAt(1 + weather.row);
			// Each cell takes five characters, and the last of its first four marks the weather: r
			// for rain, s for any other. Column 2, for example, reads characters 10 to 13.
			Assert.EndsWith(weather.weather == WeatherEffect.Rain ? "r" : "s", row.Substring(weather.column * 5, 4));
		}
	}
}
