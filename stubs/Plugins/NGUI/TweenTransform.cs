// Stand-in for NGUI's TweenTransform: tweens position, rotation and scale from one transform to another
// (from the object's own starting place when `from` is not set).
using UnityEngine;

public class TweenTransform : UITweener
{
	public Transform from;
	public Transform to;

	bool mHaveStart;
	Vector3 mStartPos;
	Quaternion mStartRot;
	Vector3 mStartScale;

	/// <summary>Plays forward (true) or in reverse from the start of that direction.</summary>
	public void Begin(bool forward)
	{
		Play(forward);
		ResetToBeginning();
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (to == null) return;
		if (from == null && !mHaveStart)
		{
			mHaveStart = true;
			mStartPos = transform.position;
			mStartRot = transform.rotation;
			mStartScale = transform.localScale;
		}
		Vector3 p0 = from != null ? from.position : mStartPos;
		Quaternion r0 = from != null ? from.rotation : mStartRot;
		Vector3 s0 = from != null ? from.localScale : mStartScale;
		transform.position = p0 * (1f - factor) + to.position * factor;
		transform.rotation = Quaternion.Slerp(r0, to.rotation, factor);
		transform.localScale = s0 * (1f - factor) + to.localScale * factor;
	}
}
