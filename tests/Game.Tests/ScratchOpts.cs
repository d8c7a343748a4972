using Host;
using Server;
using Xunit;
namespace Game.Tests
{
	public class ScratchOpts
	{
		[Fact]
		public void RankCheat()
		{
			var m = typeof(OptionTests).GetMethod("Server", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
			StandIn server = (StandIn)m.Invoke(null, null);
			lock(server.store) { server.store.data.users["20002"] = new Store.User { maxScore = 5000 }; }
			Player player = Session.Start(null, new[] { "--server", server.url });
			U3dPlugin.instance.friends.Add(new JavaUser("20002", "Friend", ""));
			player.Execute("click LoginQQ");
			NorneFen.DataStorageManager.instance.SaveString(NorneFen.GGame.TutorialLogic.KEY_TutorialSkip, new NorneFen.Util.AESCipher().Encrypt("Level_1"));
			player.Execute("click Play");
			player.Execute("wait 30");
			System.Console.WriteLine(player.Execute("show"));
			player.Execute("click Admin");
			player.Execute("click Rank");
			System.Console.WriteLine(player.Execute("show"));
			player.Execute("wait 3");
			System.Console.WriteLine(player.Execute("show"));
			server.Stop();
		}
	}
}
