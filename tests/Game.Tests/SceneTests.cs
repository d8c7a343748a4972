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
	public class SceneTests
	{
		[Fact]
		public void AClickOnWhatAnOpenDialogCoversChangesNothing()
		{
			Player player = Session.Start(null, new[] { "--uninstalled", "QQ" });
			player.Execute("click LoginQQ");
			string shown = player.Execute("show");
			Assert.Contains("\"未安装QQ\"", shown);

			player.Execute("click LoginWeChat");
			Assert.Equal(shown, player.Execute("show"));
		}
	}
}
