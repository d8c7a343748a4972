// Stand-in for Unity's UnityEngine.Collider and BoxCollider: shape state for NGUI's hit boxes (no physics).
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;

	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

	}
}
