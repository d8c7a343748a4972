/*
 * Resizes a texture in place by bilinear sampling: each new pixel is blended from the four nearest
 * source pixels, and the result is written back into the same texture.
 */
using UnityEngine;

namespace NorneFen.UI
{
	/// <summary>
	/// Resizes a texture in place, each new pixel blended from the four nearest old ones.
	/// </summary>
	public static class TextureScale
	{
		public static void Bilinear(Texture2D texture, int width, int height)
		{
			Color[] source = texture.GetPixels();
			int sourceWidth = texture.width;
			int sourceHeight = texture.height;
			Color[] result = new Color[width * height];

			// Corner pixels map onto corner pixels: going from 4 to 7 wide gives a ratio of 3/6 =
			// 0.5, so x = 3 samples 1.5 and blends columns 1 and 2 equally. A width of 1 samples
			// only column 0.
			float ratioX = width > 1 ? (sourceWidth - 1f) / (width - 1f) : 0f;
			float ratioY = height > 1 ? (sourceHeight - 1f) / (height - 1f) : 0f;
			for(int y = 0; y < height; y++)
			{
				float sy = y * ratioY;
				int y0 = (int)sy;
				// This clamp keeps the last row from reading past the source.
				int y1 = Mathf.Min(y0 + 1, sourceHeight - 1);
				for(int x = 0; x < width; x++)
				{
					float sx = x * ratioX;
					int x0 = (int)sx;
					int x1 = Mathf.Min(x0 + 1, sourceWidth - 1);
					Color top = Color.Lerp(source[y0 * sourceWidth + x0], source[y0 * sourceWidth + x1], sx - x0);
					Color bottom = Color.Lerp(source[y1 * sourceWidth + x0], source[y1 * sourceWidth + x1], sx - x0);
					result[y * width + x] = Color.Lerp(top, bottom, sy - y0);
				}
			}

			// The resize must come first, so the texture's size matches the width * height result
			// array.
			texture.Resize(width, height);
			texture.SetPixels(result);
			texture.Apply();
		}
	}
}
