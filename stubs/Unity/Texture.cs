// Stand-in for Unity's UnityEngine.Texture and Texture2D: size, format and the raw bytes loaded into it (no pixels decoded).
namespace UnityEngine
{
	public class Texture : Object
	{
		internal int mWidth;
		internal int mHeight;

		public virtual int width { get { return mWidth; } set { mWidth = value; } }
		public virtual int height { get { return mHeight; } set { mHeight = value; } }
	}

	public class Texture2D : Texture
	{
		TextureFormat mFormat;
		byte[] mData;
		Color[] mPixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			mWidth = width;
			mHeight = height;
			mFormat = format;
		}

		public TextureFormat format { get { return mFormat; } }

		// Keeps the encoded image; a PNG's header gives the size.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0) return false;
			mData = data;
			mPixels = null;
			if (data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				mWidth = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				mHeight = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			}
			return true;
		}


		// Pixels the game set; an image loaded from bytes is not decoded, so it reads as clear pixels.
		public Color[] GetPixels()
		{
			if (mPixels == null || mPixels.Length != mWidth * mHeight) mPixels = new Color[mWidth * mHeight];
			return (Color[])mPixels.Clone();
		}

		public void SetPixels(Color[] colors) { mPixels = (Color[])colors.Clone(); }

		public bool Resize(int width, int height)
		{
			mWidth = width;
			mHeight = height;
			mPixels = null;
			return true;
		}

		public void Apply() { }
	}
}
