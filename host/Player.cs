// The start program's player: loads the first scene, runs frames at a fixed step and carries out typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Host
{
	public class Player
	{
		// Seconds of frames run after each command, so that what it started shows.
		public const float settleSeconds = 1f;

		private Options mOptions;

		public bool quit { get { return EngineHost.quitRequested; } }

		public Player(Options options)
		{
			mOptions = options;
		}

		public void Start()
		{
			EngineHost.persistentDataPath = mOptions.userData;
			EngineHost.debugBuild = mOptions.debug;
			EngineHost.resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
			// Before the scenes are built: ClientNVP takes the address when it is created.
			GameConfig.gameUrl = mOptions.server;
			Scenes.fileFolder = mOptions.folder;
			Scenes.Register();
			U3dPlugin plugin = U3dPlugin.Register();
			plugin.userId = mOptions.user;
			foreach(string id in mOptions.friends.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				plugin.friends.Add(new JavaUser(id, "Friend " + id, ""));
			}
			plugin.qqInstalled = !mOptions.uninstalled.Contains("QQ");
			plugin.weChatInstalled = !mOptions.uninstalled.Contains("WeChat");
			plugin.offerWalls = mOptions.offerWalls;
			Application.LoadLevel(mOptions.scene);
			Run(3f);
			// The Java side's start, once the first scenes and the managers are up: its offer-wall status reaches them.
			plugin.Start();
		}

		public void Run(float seconds)
		{
			for(float time = 0f; time < seconds && !quit; time += mOptions.step)
			{
				EngineHost.Step(mOptions.step);
			}
		}

		public string Execute(string line)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if(words.Length == 0)
			{
				return "";
			}
			string arg = words.Length > 1 ? words[1].Trim() : null;
			string output = "";
			switch(words[0])
			{
			case "show":
				return ScreenText.Show();
			case "quit":
				Application.Quit();
				return "";
			case "wait":
				float seconds;
				if(arg == null || !float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
				{
					return "error: wait SECONDS\n";
				}
				Run(seconds);
				return "";
			case "back":
				EngineHost.SetKeyDown(KeyCode.Escape);
				break;
			case "click":
			case "press":
			case "release":
			case "type":
			case "drag":
				output = Act(words[0], arg);
				if(output != "")
				{
					return output;
				}
				break;
			default:
				return "error: unknown command '" + words[0] + "' (show, click NAME, press NAME, release NAME, drag NAME DX DY, type NAME TEXT, wait SECONDS, back, quit)\n";
			}
			Run(settleSeconds);
			return output;
		}

		private string Act(string command, string arg)
		{
			if(arg == null)
			{
				return "error: " + command + " NAME\n";
			}
			string text = null;
			if(command == "type")
			{
				string[] parts = arg.Split(new[] { ' ' }, 2);
				arg = parts[0];
				text = parts.Length > 1 ? parts[1] : "";
			}
			Vector2 delta = Vector2.zero;
			if(command == "drag")
			{
				string[] parts = arg.Split(' ');
				if(parts.Length < 3 || !float.TryParse(parts[parts.Length - 2], NumberStyles.Float, CultureInfo.InvariantCulture, out delta.x)
					|| !float.TryParse(parts[parts.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out delta.y))
				{
					return "error: drag NAME DX DY\n";
				}
				arg = string.Join(" ", parts, 0, parts.Length - 2);
			}
			if(command == "click" && EngineHost.guiTexts.Contains(arg))
			{
				EngineHost.ClickGui(arg);
				return "";
			}
			GameObject target = Find(arg);
			if(target == null)
			{
				return "error: no object '" + arg + "' on screen\n";
			}
			// As a touch hits the topmost collider: a dialog with a collider of its own covers the screen, so a touch
			// outside it lands on it; an object whose collider is off is reached through the collider over it (a child).
			NorneFen.UI.UIDialogBase top = NorneFen.Util.Generic.topDialog;
			Transform inside = target.transform;
			while(inside != null && top && inside != top.transform)
			{
				inside = inside.parent;
			}
			if(inside == null && top.GetComponent<Collider>())
			{
				target = top.gameObject;
			}
			Collider collider = target.GetComponent<Collider>();
			if(collider && !collider.enabled)
			{
				target = target.GetComponentsInChildren<Collider>().Where(c => c.enabled).Select(c => c.gameObject).FirstOrDefault() ?? target;
			}
			// As UICamera's raycast: the point touched is the object's.
			UICamera.lastHit = new RaycastHit { point = target.transform.position, collider = target.GetComponent<Collider>() };
			switch(command)
			{
			case "press":
				EngineHost.touching = true;
				target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
				break;
			case "release":
				EngineHost.touching = false;
				target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
				break;
			case "type":
				UIInput input = target.GetComponent<UIInput>();
				if(input == null)
				{
					return "error: '" + arg + "' takes no text\n";
				}
				input.value = text;
				break;
			case "drag":
				// NGUI's drag: the press, one move of DX, DY screen pixels, the release.
				target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
				target.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
				target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
				break;
			default:
				target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
				target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
				target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				break;
			}
			return "";
		}

		// The active object with that name or path ending, else the one that holds a label showing that text; the newest
		// where several match, as a dialog opens on top.
		public static GameObject Find(string name)
		{
			List<GameObject> shown = EngineHost.allObjects.Where(go => go && go.activeInHierarchy).ToList();
			GameObject found = shown.LastOrDefault(go =>
			{
				string path = NGUITools.GetHierarchy(go);
				return go.name == name || path == name || path.EndsWith("/" + name);
			});
			if(found == null)
			{
				UILabel label = shown.Select(go => go.GetComponent<UILabel>()).LastOrDefault(l => l != null && l.text == name);
				found = label == null ? null : label.GetComponent<Collider>() != null || label.transform.parent == null ? label.gameObject : label.transform.parent.gameObject;
			}
			return found;
		}
	}
}
