// The start program's settings, from its command line and environment.
using System;
using System.IO;

namespace Host
{
	public class Options
	{
		public string userData = Environment.GetEnvironmentVariable("GAME_USERDATA") ?? "userdata";
		public float step = 1f / 30f;
		public string scene = "Logo";
		// The folder the file browser scene (UIDlgFile) lists first.
		public string folder = ".";
		// The game server's address (GameConfig.gameUrl), e.g. the stand-in's http://127.0.0.1:8480; empty: none.
		public string server = Environment.GetEnvironmentVariable("GAME_SERVER") ?? "";
		// The Java plugin's settings: the QQ/WeChat account signed in on the phone, its friends, the apps not installed.
		public string user = "10001";
		public string friends = "";
		public string uninstalled = "";
		// The offer walls the Java side reports at its start, as AlvaraOffterWallManager reads them ("1-youmi,wanpu"); empty: none.
		public string offerWalls = "";
		// A development build (Debug.isDebugBuild), which draws the debug panels such as the performance timer.
		public bool debug;

		public static Options Parse(string[] args)
		{
			Options options = new Options();
			for(int i = 0; i < args.Length; i++)
			{
				string value = i + 1 < args.Length ? args[i + 1] : null;
				switch(args[i])
				{
				case "--userdata": options.userData = value; break;
				case "--server": options.server = value; break;
				case "--scene": options.scene = value; break;
				case "--folder": options.folder = value; break;
				case "--user": options.user = value; break;
				case "--friends": options.friends = value; break;
				case "--uninstalled": options.uninstalled = value; break;
				case "--offerwalls": options.offerWalls = value; break;
				case "--debug": options.debug = true; continue;
				case "--step": options.step = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); break;
				default: throw new ArgumentException("unknown option " + args[i] + "\nusage: host [--userdata DIR] [--step SECONDS] [--debug] [--server URL] [--scene NAME] [--folder DIR] [--user ID] [--friends ID,ID] [--uninstalled QQ,WeChat] [--offerwalls 1-WALL,WALL]");
				}
				if(value == null)
				{
					throw new ArgumentException("option " + args[i] + " needs a value");
				}
				i++;
			}
			options.userData = Path.GetFullPath(options.userData);
			return options;
		}
	}
}
