// Stand-in for Unity's UnityEngine.Renderer: holds materials and visibility (no drawing).
namespace UnityEngine
{
	public class Renderer : Component
	{
		public Material material { get; set; }

	}
}
