// Stand-in for HTMLEngine.Core.Reader: reads markup piece by piece, a tag ("<a href='x'>" read as
// "a href='x'") or the text up to the next tag, with helpers for a tag's name and attributes and for
// decoding character entities. NGUIHTML uses it to take the text and links out of its html.
using System.Text;

namespace HTMLEngine.Core
{
	public class Reader
	{
		private readonly string mText;
		private int mPos;

		public Reader(string text)
		{
			mText = text ?? string.Empty;
		}

		public bool IsEnd
		{
			get { return mPos >= mText.Length; }
		}

		/// <summary>Reads the next piece; isTag tells whether it is a tag (returned without its angle brackets).</summary>
		public string Next(out bool isTag)
		{
			int start = mPos;
			isTag = mText[mPos] == '<' && mText.IndexOf('>', mPos) > mPos;
			if (isTag)
			{
				mPos = mText.IndexOf('>', mPos) + 1;
				return mText.Substring(start + 1, mPos - start - 2).Trim();
			}
			int next = mText.IndexOf('<', mPos + 1);
			mPos = next < 0 ? mText.Length : next;
			return mText.Substring(start, mPos - start);
		}

		/// <summary>The tag's name in lower case, with "/" before it for a closing tag ("/a").</summary>
		public static string TagName(string tag)
		{
			int end = 0;
			while (end < tag.Length && !char.IsWhiteSpace(tag[end]) && (tag[end] != '/' || end == 0))
				end++;
			return tag.Substring(0, end).ToLowerInvariant();
		}

		/// <summary>The value of the tag's attribute name (quoted or not), or null.</summary>
		public static string Attribute(string tag, string name)
		{
			int at = tag.ToLowerInvariant().IndexOf(name + "=");
			if (at < 0)
				return null;
			int start = at + name.Length + 1;
			if (start < tag.Length && (tag[start] == '"' || tag[start] == '\''))
			{
				int close = tag.IndexOf(tag[start], start + 1);
				return close < 0 ? tag.Substring(start + 1) : tag.Substring(start + 1, close - start - 1);
			}
			int end = start;
			while (end < tag.Length && !char.IsWhiteSpace(tag[end]))
				end++;
			return tag.Substring(start, end - start);
		}

		/// <summary>Replaces the common character entities (&amp;amp; &amp;lt; &amp;gt; &amp;quot; &amp;nbsp; and numeric ones).</summary>
		public static string Decode(string text)
		{
			if (text.IndexOf('&') < 0)
				return text;
			StringBuilder result = new StringBuilder(text.Length);
			int pos = 0;
			while (pos < text.Length)
			{
				int semi = text[pos] == '&' ? text.IndexOf(';', pos) : -1;
				string entity = semi > pos ? text.Substring(pos + 1, semi - pos - 1) : null;
				string decoded = entity == null ? null : DecodeEntity(entity);
				if (decoded == null)
				{
					result.Append(text[pos++]);
					continue;
				}
				result.Append(decoded);
				pos = semi + 1;
			}
			return result.ToString();
		}

		private static string DecodeEntity(string entity)
		{
			switch (entity)
			{
				case "amp": return "&";
				case "lt": return "<";
				case "gt": return ">";
				case "quot": return "\"";
				case "apos": return "'";
				case "nbsp": return " ";
			}
			int code;
			bool number = entity.StartsWith("#x")
				? int.TryParse(entity.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out code)
				: int.TryParse(entity.StartsWith("#") ? entity.Substring(1) : "x", out code);
			if (!number || code <= 0 || code > 0x10FFFF || (code >= 0xD800 && code <= 0xDFFF))
				return null;
			return char.ConvertFromUtf32(code);
		}
	}
}
