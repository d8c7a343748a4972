// Stand-in for a link of HTMLEngine's NGUI rendering: the child object NGUIHTML makes for each link, which
// follows the link (HtEngine.FollowLink, i.e. LinkDelegate) when clicked.
using UnityEngine;

namespace HTMLEngine.NGUI
{
	public class NGUIHTMLLink : MonoBehaviour
	{
		public string href;

		void OnClick()
		{
			HtEngine.FollowLink(href);
		}
	}
}
