// Starts the host's player on a fresh userdata folder, as `dotnet run --project host` does.
using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public static class Session
	{
		public static Player Start(string userData = null)
		{
			EngineHost.Reset();
			userData = userData ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Player player = new Player(Options.Parse(new[] { "--userdata", userData }));
			player.Start();
			return player;
		}
	}
}
