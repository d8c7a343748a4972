// Stand-in for HTMLEngine's HtEngine: the engine's global settings (logger, device, default colours and
// font size, link colours) as src/PopStarAracde/UIDlgNoticeContent.cs sets them, and LinkDelegate, which
// NGUIHTML calls with a link's address when the link is clicked.
using System;

namespace HTMLEngine
{
	public static class HtEngine
	{
		public static HtColor DefaultColor;
		public static HtColor DefaultLinkColor;
		public static HtColor LinkHoverColor;
		public static int DefaultFontSize;
		public static float LinkPressedFactor;
		public static Action<string> LinkDelegate;

		private static HtLogger mLogger;

		public static void RegisterLogger(HtLogger logger)
		{
			mLogger = logger;
		}

		/// <summary>The stand-in draws nothing, so the device is not kept.</summary>
		public static void RegisterDevice(HtDevice device)
		{
		}

		/// <summary>Follows a clicked link: hands its address to LinkDelegate.</summary>
		public static void FollowLink(string href)
		{
			if (LinkDelegate != null)
				LinkDelegate(href);
			else if (mLogger != null)
				mLogger.Log("link clicked with no LinkDelegate: " + href);
		}
	}
}
