// Stand-in for NGUI's ByteReader: reads NGUI localisation text ("key = value" lines, "//" comments,
// "\n" written as a backslash and n) into a dictionary.
using System.Collections.Generic;
using UnityEngine;

public class ByteReader
{
	string mText;

	public ByteReader(TextAsset asset)
	{
		mText = asset != null ? asset.text.TrimStart('\uFEFF') : "";
	}

	public Dictionary<string, string> ReadDictionary()
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		foreach (string raw in mText.Split('\n'))
		{
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("//")) continue;
			int eq = line.IndexOf('=');
			if (eq <= 0) continue;
			string key = line.Substring(0, eq).Trim();
			string val = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
			dict[key] = val;
		}
		return dict;
	}
}
