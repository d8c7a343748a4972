// Stand-in for Unity's UnityEngine.WWWForm: fields encoded as application/x-www-form-urlencoded.
using System;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly StringBuilder mBody = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (mBody.Length > 0) mBody.Append('&');
			mBody.Append(Escape(fieldName)).Append('=').Append(Escape(value ?? ""));
		}


		public byte[] data { get { return Encoding.UTF8.GetBytes(mBody.ToString()); } }

		static string Escape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i += 32000) b.Append(Uri.EscapeDataString(s.Substring(i, Math.Min(32000, s.Length - i))));
			return b.ToString();
		}
	}
}
