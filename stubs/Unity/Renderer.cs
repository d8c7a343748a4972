// Stand-in for Unity's UnityEngine.Renderer: holds materials and visibility (no drawing).
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		Material sharedMaterial;
		bool mOwnMaterial;

		public Material material
		{
			get
			{
				if (!mOwnMaterial && sharedMaterial != null)
				{
					sharedMaterial = new Material(sharedMaterial);
					mOwnMaterial = true;
				}
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				mOwnMaterial = true;
			}
		}

		public Material[] materials
		{
			get { return material != null ? new[] { material } : new Material[0]; }
			set { material = value != null && value.Length > 0 ? value[0] : null; }
		}
	}
}
