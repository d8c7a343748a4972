// Stand-in for NGUI's UILabel: a text widget; keeps its text, font and font size.
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	[SerializeField] UIFont mFont;
	[SerializeField] int mFontSize = 16;

	public string text
	{
		get { return mText; }
		set
		{
			if (value == null) value = "";
			mText = value;
		}
	}

	public UIFont bitmapFont
	{
		get { return mFont; }
		set { mFont = value; }
	}

	public int fontSize
	{
		get { return mFontSize; }
		set { mFontSize = value; }
	}
}
