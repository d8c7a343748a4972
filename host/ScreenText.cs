// What the start program's `show` prints: the active objects that show something, as text.
using System;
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
			Board(text);
			foreach(string gui in EngineHost.guiTexts)
			{
				text.Append("gui \"").Append(gui).Append("\"\n");
			}
			return text.ToString();
		}

		private static void Append(StringBuilder text, Transform transform)
		{
			// The board's cells show as the board's rows; a cell a tutorial lifts out to be tapped shows itself.
			if(!transform.gameObject.activeSelf || transform.GetComponent<NorneFen.GGame.GameCell>() && !transform.GetComponentInChildren<NorneFen.GGame.TutorialInputProxy>())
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
				text.Append(NGUITools.GetHierarchy(transform.gameObject)).Append(": ").Append(string.Join(", ", shown)).Append('\n');
			}
			for(int i = 0; i < transform.childCount; i++)
			{
				Append(text, transform.GetChild(i));
			}
		}

		// The board in play as rows of star colours (0 empty; a letter cell adds its capital letter, a weather cell r
		// (rain) or s (snow), a selected cell *), with the stage, the score and the target.
		private static void Board(StringBuilder text)
		{
			PopStarArcade.PSALogic logic = PopStarArcade.PSALogic.instance;
			if(!logic || logic.gameGrid.dataArray == null)
			{
				return;
			}
			text.Append("board stage ").Append(PopStarArcade.StageLogic.instance.stage).Append(", score ").Append(logic.gameFactors.finalScore)
				.Append(", target ").Append(logic.gameFactors.targetScore).Append(", ").Append(logic.status).Append('\n');
			for(int row = 0; row < logic.gameGrid.rows; row++)
			{
				for(int column = 0; column < logic.gameGrid.columns; column++)
				{
					PopStarArcade.PSACellInfo cell = logic.GetCellInfo(row, column);
					string mark = cell.isEmpty || !cell.isStar ? "0" : Math.Max(cell.starType, 0).ToString();
					mark += cell.letterIndex >= 0 ? cell.letter.ToString() : cell.weather != PopStarArcade.WeatherEffect.None ? cell.weather.ToString().Substring(0, 1).ToLowerInvariant() : "";
					text.Append(' ', 4 - mark.Length).Append(mark).Append(cell.isSelected ? "*" : " ");
				}
				text.Append('\n');
			}
		}

		private static string Describe(Component component)
		{
			if(component is UILabel label)
			{
				return label.enabled && label.alpha > 0f && !string.IsNullOrEmpty(label.text) ? "\"" + label.text + "\"" : null;
			}
			if(component is UISprite sprite)
			{
				return sprite.enabled && sprite.alpha > 0f && !string.IsNullOrEmpty(sprite.spriteName) ? "sprite " + sprite.spriteName : null;
			}
			if(component is UIToggle toggle)
			{
				return "toggle " + (toggle.value ? "on" : "off");
			}
			if(component is NorneFen.UI.UIToggleSlider slider)
			{
				return "switch " + (slider.isOn ? "on" : "off");
			}
			// A page of HTML as its text; each link a child object that a click follows.
			if(component is HTMLEngine.NGUI.NGUIHTML html)
			{
				return "\"" + html.text + "\"";
			}
			if(component is HTMLEngine.NGUI.NGUIHTMLLink link)
			{
				return "link " + link.href;
			}
			if(component is UIInput input)
			{
				return "input \"" + input.value + "\"";
			}
			if(component is NorneFen.UI.UIGridTestItem item)
			{
				return item.itemData != null ? "item" : null;
			}
			if(component is DemoScript)
			{
				return "offer walls on: " + string.Join(", ", component.GetComponents<MonoBehaviour>().Where(b => b.enabled && b.GetType().Name.EndsWith("ManagerUnity")).Select(b => b.GetType().Name));
			}
			if(component is UIButton button)
			{
				return button.isEnabled ? "button" : "button (disabled)";
			}
			// Sound and effects as state: the clip a source plays (muted when its kind of sound is off), a playing effect.
			if(component is AudioSource audio)
			{
				return audio.isPlaying ? "sound " + audio.clip.name + (audio.volume > 0f ? "" : " (muted)") : null;
			}
			if(component is ParticleSystem particles)
			{
				return particles.isPlaying ? "particles" : null;
			}
			return null;
		}
	}
}
