// Stand-in for Unity's UnityEngine.Renderer: holds materials and visibility (no drawing).
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material { get; set; }

		public Material[] materials
		{
			get { return material != null ? new[] { material } : new Material[0]; }
			set { material = value != null && value.Length > 0 ? value[0] : null; }
		}
	}
}
