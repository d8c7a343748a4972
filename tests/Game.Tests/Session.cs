// Starts the host's player on a fresh userdata folder, as `dotnet run --project host` does.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public static class Session
	{
		public static Player Start(string userData = null, string[] hostArgs = null)
		{
			// The last test's game quits first, as a player's does, so that nothing it tears down starts managers anew.
			Application.Quit();
			EngineHost.Reset();
			ForgetProcessState();
			userData = userData ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Player player = new Player(Options.Parse(new[] { "--userdata", userData }.Concat(hostArgs ?? new string[0]).ToArray()));
			player.Start();
			return player;
		}

		// What the game keeps once a process (the packet handlers made by the managers' Awake, the launcher's quitting
		// mark, the server's time on the clock, the weather scores in flight, the offer walls' coins, and the walls
		// active with their points unclaimed); each test starts a new game, and its draws are a new process's, not
		// those a test before it seeded.
		private static void ForgetProcessState()
		{
			UnityEngine.Random.seed = Environment.TickCount;
			typeof(NorneFen.ManagerLauncher).GetField("mQuitting", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
			typeof(NorneFen.Clock).GetField("mInit", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
			PopStarArcade.UIWeatherScore.playingInstances = 0;
			FileData.coinstring = "0";
			foreach(Type wall in typeof(WapsManagerUnity).Assembly.GetTypes().Where(t => t.BaseType != null && t.BaseType.IsGenericType
				&& t.BaseType.GetGenericTypeDefinition() == typeof(OfferWallManager<>)))
			{
				wall.BaseType.GetField("isActive").SetValue(null, false);
				wall.BaseType.GetField("mPoints", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
			}
			foreach(Type type in typeof(NorneFen.Network.PacketHandlerBase).Assembly.GetTypes())
			{
				for(Type handler = type; handler != null && !type.IsAbstract; handler = handler.BaseType)
				{
					if(handler.IsGenericType && handler.GetGenericTypeDefinition().Name.StartsWith("PacketHandler"))
					{
						handler.GetField("mInstance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
					}
				}
			}
		}
	}
}
