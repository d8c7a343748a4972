// Stand-in for HTMLEngine's NGUIHTML component, which renders markup with NGUI. Here `html` keeps the
// markup and `text` holds what it shows: the markup's text with the tags taken out (<br> and <p> as line
// breaks, character entities decoded). Each link (<a href="...">) becomes a child object named after the
// link's text; a click on it (OnClick) follows the link through HtEngine.LinkDelegate.
using System.Collections.Generic;
using System.Text;
using HTMLEngine.Core;
using UnityEngine;

namespace HTMLEngine.NGUI
{
	public class NGUIHTML : MonoBehaviour
	{
		private string mHtml;
		private string mText = string.Empty;
		private readonly List<NGUIHTMLLink> mLinks = new List<NGUIHTMLLink>();

		public string html
		{
			get { return mHtml; }
			set
			{
				mHtml = value;
				Parse();
			}
		}

		/// <summary>The shown text: the markup without its tags.</summary>
		public string text
		{
			get { return mText; }
		}

		private void Parse()
		{
			foreach (NGUIHTMLLink link in mLinks)
				if (link)
					Destroy(link.gameObject);
			mLinks.Clear();

			StringBuilder shown = new StringBuilder();
			StringBuilder linkText = null;
			string href = null;
			Reader reader = new Reader(mHtml);
			while (!reader.IsEnd)
			{
				bool isTag;
				string piece = reader.Next(out isTag);
				if (!isTag)
				{
					string plain = Reader.Decode(piece);
					shown.Append(plain);
					if (linkText != null)
						linkText.Append(plain);
					continue;
				}
				string name = Reader.TagName(piece);
				if (name == "br" || ((name == "p" || name == "/p") && shown.Length > 0 && shown[shown.Length - 1] != '\n'))
					shown.Append('\n');
				else if (name == "a")
				{
					href = Reader.Attribute(piece, "href");
					linkText = new StringBuilder();
				}
				else if (name == "/a" && linkText != null)
				{
					AddLink(linkText.ToString().Trim(), href);
					linkText = null;
				}
			}
			mText = shown.ToString();
		}

		private void AddLink(string linkText, string href)
		{
			GameObject go = new GameObject(linkText.Length > 0 ? linkText : (href ?? "link"));
			go.transform.parent = transform;
			NGUIHTMLLink link = go.AddComponent<NGUIHTMLLink>();
			link.href = href;
			mLinks.Add(link);
		}
	}
}
