// Stand-in for HTMLEngine's HtColor: an RGBA colour of bytes, made by HtColor.RGBA.
namespace HTMLEngine
{
	public struct HtColor
	{
		public byte R;
		public byte G;
		public byte B;
		public byte A;

		public static HtColor RGBA(byte r, byte g, byte b, byte a)
		{
			HtColor color;
			color.R = r;
			color.G = g;
			color.B = b;
			color.A = a;
			return color;
		}
	}
}
