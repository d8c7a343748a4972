// Stand-in for the game's server: starts the HTTP stand-in (StandIn) on 127.0.0.1 with the port and data file
// from its command line, and runs until it is stopped.
using System;
using System.Threading;

namespace Server
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 8480;
			string data = "server-data.json";
			for(int i = 0; i < args.Length; i += 2)
			{
				string value = i + 1 < args.Length ? args[i + 1] : null;
				if(args[i] == "--port" && value != null) port = int.Parse(value);
				else if(args[i] == "--data" && value != null) data = value;
				else
				{
					Console.Error.WriteLine("usage: server [--port PORT] [--data FILE]");
					return 2;
				}
			}
			StandIn server = new StandIn(data);
			server.Start(port);
			Console.WriteLine("server on " + server.url + ", data in " + server.store.path);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
