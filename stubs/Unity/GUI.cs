// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUISkin, GUIStyle, GUIContent): nothing is drawn; the texts of
// a pass are kept in EngineHost.guiTexts (a label drawn on a background, e.g. the box's, as [text]) and a button the host
// clicked (EngineHost.ClickGui) returns true once.
namespace UnityEngine
{
	public class GUIContent
	{
		public string text;

		public GUIContent(string text) { this.text = text ?? ""; }
	}

	public class GUIStyleState
	{
		public Texture2D background;
	}

	public class RectOffset
	{
		public int left;
		public int right;
		public int top;
		public int bottom;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public RectOffset border = new RectOffset();
		public RectOffset padding = new RectOffset();
		public int fontSize;
		public FontStyle fontStyle;
		public bool stretchWidth;

		// A rough measure: half the font size (12 when unset) a character, one line high, plus padding.
		public Vector2 CalcSize(GUIContent content)
		{
			float size = fontSize > 0 ? fontSize : 12f;
			string[] lines = (content != null ? content.text : "").Split('\n');
			int widest = 0;
			foreach (string l in lines) widest = System.Math.Max(widest, l.Length);
			return new Vector2(widest * size * 0.5f + padding.left + padding.right, lines.Length * size * 1.2f + padding.top + padding.bottom);
		}
	}

	public class GUISkin : Object
	{
		public GUIStyle label = new GUIStyle();
		// The built-in skin's box has a background, as Unity's has.
		public GUIStyle box = new GUIStyle { normal = { background = new Texture2D(1, 1) } };
	}

	public sealed class GUILayoutOption { }

	public static class GUI
	{
		static GUISkin sDefaultSkin;
		static GUISkin sSkin;

		public static Color color = Color.white;
		public static Color contentColor = Color.white;
		public static Color backgroundColor = Color.white;

		public static GUISkin skin
		{
			get
			{
				if (sSkin == null) sSkin = sDefaultSkin ?? (sDefaultSkin = new GUISkin());
				return sSkin;
			}
			set { sSkin = value; }
		}

		internal static void Record(string text) { if (!string.IsNullOrEmpty(text)) EngineHost.guiTexts.Add(text); }

		internal static void Record(string text, GUIStyle style) { Record(style.normal.background != null && !string.IsNullOrEmpty(text) ? "[" + text + "]" : text); }

		public static void Label(Rect position, string text) { Record(text, skin.label); }
		public static void Box(Rect position, string text) { Record(text); }
		public static bool Button(Rect position, string text) { Record(text); return EngineHost.TakeClick(text); }
	}

	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { GUI.Record(text, GUI.skin.label); }
		public static bool Button(string text, params GUILayoutOption[] options) { GUI.Record(text); return EngineHost.TakeClick(text); }
		public static void Space(float pixels) { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
	}
}
