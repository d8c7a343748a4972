// What the start program's `show` prints: the active objects that show something, as text.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Host
{
	public static class ScreenText
	{
		public static string Show()
		{
			StringBuilder text = new StringBuilder();
			text.Append("scene ").Append(Application.loadedLevelName).Append('\n');
			foreach(GameObject go in EngineHost.allObjects.Where(go => go && go.transform.parent == null && go.activeInHierarchy).ToList())
			{
				Append(text, go.transform);
			}
			foreach(string gui in EngineHost.guiTexts)
			{
				text.Append("gui \"").Append(gui).Append("\"\n");
			}
			return text.ToString();
		}

		public static string PathOf(GameObject go)
		{
			string path = go.name;
			for(Transform parent = go.transform.parent; parent != null; parent = parent.parent)
			{
				path = parent.name + "/" + path;
			}
			return path;
		}

		private static void Append(StringBuilder text, Transform transform)
		{
			if(!transform.gameObject.activeSelf)
			{
				return;
			}
			List<string> shown = new List<string>();
			foreach(Component component in transform.GetComponents<Component>())
			{
				string part = Describe(component);
				if(part != null)
				{
					shown.Add(part);
				}
			}
			if(shown.Count > 0)
			{
				text.Append(PathOf(transform.gameObject)).Append(": ").Append(string.Join(", ", shown)).Append('\n');
			}
			for(int i = 0; i < transform.childCount; i++)
			{
				Append(text, transform.GetChild(i));
			}
		}

		private static string Describe(Component component)
		{
			if(component is UILabel label)
			{
				return label.enabled && !string.IsNullOrEmpty(label.text) ? "\"" + label.text + "\"" : null;
			}
			if(component is UISprite sprite)
			{
				return sprite.enabled && !string.IsNullOrEmpty(sprite.spriteName) ? "sprite " + sprite.spriteName : null;
			}
			if(component is UIToggle toggle)
			{
				return "toggle " + (toggle.value ? "on" : "off");
			}
			if(component is UIInput input)
			{
				return "input \"" + input.value + "\"";
			}
			if(component is UIButton button)
			{
				return button.isEnabled ? "button" : "button (disabled)";
			}
			return null;
		}
	}
}
