// Stand-in for NGUI's SpringPosition: eases its transform toward a target position each frame, faster
// with a higher strength, and switches itself off on arrival.
using UnityEngine;

public class SpringPosition : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public bool worldSpace = false;

	void Update()
	{
		Vector3 pos = worldSpace ? transform.position : transform.localPosition;
		float k = 1f - Mathf.Exp(-strength * Time.deltaTime);
		pos = pos + (target - pos) * k;
		if ((target - pos).sqrMagnitude < 0.01f)
		{
			pos = target;
			enabled = false;
		}
		if (worldSpace) transform.position = pos;
		else transform.localPosition = pos;
	}
}
