using NorneFen;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class LoginTests
	{
		[Fact]
		public void SingleLoginReachesTheMainMenuAndIsRemembered()
		{
			Host.Player player = Session.Start();

			player.Execute("click LoginSingle");

			Assert.Equal("MainMenu", Application.loadedLevelName);
			Assert.True(LoginManager.instance.isStandAlone);
			Assert.Contains("\"isLoggedIn\":true", PlayerPrefs.GetString(LoginManager.KEY_LoginInfo));
			Assert.Contains("MainMenu/Play/Label: \"开始游戏\"", player.Execute("show"));
		}

		[Fact]
		public void QuitDialogCancelStaysAndOkQuits()
		{
			Host.Player player = Session.Start();
			player.Execute("click LoginSingle");

			player.Execute("back");
			Assert.Contains("确定要退出游戏吗？", player.Execute("show"));
			player.Execute("click 取消");
			Assert.DoesNotContain("确定要退出游戏吗？", player.Execute("show"));
			Assert.False(player.quit);

			player.Execute("back");
			player.Execute("click 确定");
			Assert.True(player.quit);
		}
	}
}
