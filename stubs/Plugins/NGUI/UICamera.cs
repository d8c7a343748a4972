// Stand-in for NGUI's UICamera: the component that turns input into NGUI messages. Here it delivers
// nothing (the host sends OnPress/OnClick itself); it keeps the state callers read.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>Where the last touch hit, as set by whoever delivers input.</summary>
	public static RaycastHit lastHit;

	/// <summary>Layers whose objects receive events from this camera.</summary>
	public LayerMask eventReceiverMask = -1;
}
