using NorneFen;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void LogoLeadsToTitleWithTheManagersUp()
		{
			Session.Start();

			Assert.Equal("Title", Application.loadedLevelName);
			// Unity objects convert to false when null or destroyed, so this checks for a live
			// manager.
			Assert.True(LoginManager.instance);
			Assert.True(PopStarArcade.UIManager.instance);
			Assert.Equal("QQ登录", GameObject.Find("LoginQQ/Label").GetComponent<UILabel>().text);
		}
	}
}
