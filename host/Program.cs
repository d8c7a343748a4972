// The start: plays the part the Unity player plays (see README).
using System;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Player player;
			try
			{
				player = new Player(Options.Parse(args));
			}
			catch(ArgumentException e)
			{
				Console.Error.WriteLine(e.Message);
				return 2;
			}

			player.Start();
			string line;
			while(!player.quit && (line = Console.ReadLine()) != null)
			{
				Console.Write(player.Execute(line));
			}
			return 0;
		}
	}
}
