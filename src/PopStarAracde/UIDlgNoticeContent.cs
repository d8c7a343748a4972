/*
 * Shows notice content as HTML through an NGUI-based HTML renderer. Awake configures the shared
 * HTML engine (logger, NGUI device, colours, font size, link press factor and link handler) and
 * then runs the base Awake. DisplayContent hands the string to the html component, and a clicked
 * link's text is opened as a URL.
 */
using UnityEngine;
using HTMLEngine.Unity3D;
using HTMLEngine.NGUI;
using NorneFen;
using NorneFen.UI;

namespace PopStarAracde
{
	public class UIDlgNoticeContent : NorneFen.UI.UIDlgNoticeContent
	{
		public NGUIHTML		html;
		
		public int			defaultFontSize = 32;
		
		public Color32		defaultColor = Color.black;
		
		public Color32		defaultLinkColor = Color.yellow;
		
		public Color32		linkHoverColor = Color.blue;
		
		protected override void Awake()
		{
			// These settings are static on HtEngine, so they apply to every HTML view. They are
			// set before base.Awake, so they are already in place for anything the base class
			// shows from there.
			HTMLEngine.HtEngine.RegisterLogger(new Unity3DLogger());
			HTMLEngine.HtEngine.RegisterDevice(new NGUIDevice());
			
			HTMLEngine.HtEngine.DefaultColor = HTMLEngine.HtColor.RGBA(defaultColor.r, defaultColor.g, defaultColor.b, defaultColor.a);
			HTMLEngine.HtEngine.DefaultLinkColor = HTMLEngine.HtColor.RGBA(defaultLinkColor.r, defaultLinkColor.g, defaultLinkColor.b, defaultLinkColor.a);
			HTMLEngine.HtEngine.LinkHoverColor = HTMLEngine.HtColor.RGBA(linkHoverColor.r, linkHoverColor.g, linkHoverColor.b, linkHoverColor.a);
			HTMLEngine.HtEngine.DefaultFontSize = defaultFontSize;
			HTMLEngine.HtEngine.LinkPressedFactor = 0.5f;
			
			HTMLEngine.HtEngine.LinkDelegate = OnClickLink;
			
			base.Awake();
		}
		
		protected override void DisplayContent(string content)
		{
			html.html = content;
		}
		
		private void OnClickLink(string linkText)
		{
			Application.OpenURL(linkText);
		}
	}
}
