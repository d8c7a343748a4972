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
		private static HtDevice mDevice;

		public static void RegisterLogger(HtLogger logger)
		{
			mLogger = logger;
		}

		public static void RegisterDevice(HtDevice device)
		{
			mDevice = device;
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
