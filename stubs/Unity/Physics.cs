// Stand-in for Unity's UnityEngine.RaycastHit and LayerMask: what a hit and a layer mask hold (no physics here).
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point;
		public Collider collider;
	}

	public struct LayerMask
	{
		public int value;

		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
	}
}
