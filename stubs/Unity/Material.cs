// Stand-in for Unity's UnityEngine.Material: named colour and texture properties (no GPU).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<string, Color> mColors = new Dictionary<string, Color>();
		Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();

		/// <summary>
		/// Starts at 2000 here; in Unity the shader sets the default.
		/// </summary>
		public int renderQueue = 2000;


		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset;

		public void SetColor(string propertyName, Color c) { mColors[propertyName] = c; }
		public void SetTexture(string propertyName, Texture t) { mTextures[propertyName] = t; }
		public Texture GetTexture(string propertyName) { Texture t; return mTextures.TryGetValue(propertyName, out t) ? t : null; }
	}

}
