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

		[Fact]
		public void AListDraggedPastEitherEndSpringsBack()
		{
			Player player = Session.Start(null, new[] { "--scene", "UIGridTest" });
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
			string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "game-tests-" + System.Guid.NewGuid().ToString("N"))).FullName;
			// A PNG's signature and header: 4 x 2 pixels.
			File.WriteAllBytes(Path.Combine(folder, "a.png"), new byte[] { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 4, 0, 0, 0, 2 });
			Player player = Session.Start(null, new[] { "--scene", "UIDlgFile", "--folder", folder });
			Assert.True(Object.FindObjectsOfType<UIFileItem>().Single(item => item.fileInfo != null).textureFile.mainTexture);

			player.Execute("click buttonClose");
			Assert.DoesNotContain("UIDlgFile/Path", player.Execute("show"));
		}
	}
}
