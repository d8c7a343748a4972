// Stand-in for NGUI's UIDraggableCamera: a camera moved by drags (Press/Drag/Scroll, forwarded by
// UIDragCamera-like components) and kept inside the widget bounds of rootForBounds.
using UnityEngine;

public class UIDraggableCamera : MonoBehaviour
{
	public Transform rootForBounds;
	public Vector2 scale = Vector2.one;
	public float scrollWheelFactor = 0f;

	protected Camera mCam;
	protected Transform mTrans;

	protected virtual void Awake()
	{
		mCam = GetComponent<Camera>();
		mTrans = transform;
	}

	/// <summary>How far the camera must move to show only what lies inside the bounds.</summary>
	protected virtual Vector3 CalculateConstrainOffset()
	{
		if (rootForBounds == null) return Vector3.zero;
		return ConstrainOffset(NGUIMath.CalculateAbsoluteWidgetBounds(rootForBounds));
	}

	/// <summary>How far the camera must move to show only what lies inside these bounds, centred when the view is the larger.</summary>
	protected Vector3 ConstrainOffset(Bounds bounds)
	{
		Vector3 pos = transform.position;
		Vector3 half = Vector3.zero;
		if (mCam != null) half = new Vector3(mCam.orthographicSize * mCam.aspect, mCam.orthographicSize, 0f);
		return new Vector3(Axis(pos.x - half.x, pos.x + half.x, bounds.min.x, bounds.max.x), Axis(pos.y - half.y, pos.y + half.y, bounds.min.y, bounds.max.y), 0f);
	}

	static float Axis(float viewMin, float viewMax, float min, float max)
	{
		if (viewMax - viewMin > max - min) return (min + max) * 0.5f - (viewMin + viewMax) * 0.5f;
		if (viewMin < min) return min - viewMin;
		if (viewMax > max) return max - viewMax;
		return 0f;
	}

	/// <summary>Moves the camera back inside the bounds, at once or with a spring. True if it had to move.</summary>
	public virtual bool ConstrainToBounds(bool immediate)
	{
		if (mTrans == null) Awake();
		Vector3 offset = CalculateConstrainOffset();
		if (offset.sqrMagnitude <= 0f) return false;
		if (immediate)
		{
			mTrans.position = mTrans.position + offset;
		}
		else
		{
			SpringPosition sp = GetComponent<SpringPosition>();
			if (sp == null) sp = gameObject.AddComponent<SpringPosition>();
			sp.target = mTrans.position + offset;
			sp.worldSpace = true;
			sp.strength = 13f;
			sp.enabled = true;
		}
		return true;
	}

	public virtual void Press(bool isPressed)
	{
		if (isPressed)
		{
			SpringPosition sp = GetComponent<SpringPosition>();
			if (sp != null) sp.enabled = false;
		}
		else if (rootForBounds != null)
		{
			ConstrainToBounds(false);
		}
	}

	/// <summary>Moves the camera against the drag, so the content follows the finger.</summary>
	public virtual void Drag(Vector2 delta)
	{
		if (mTrans == null) Awake();
		mTrans.localPosition = mTrans.localPosition + new Vector3(-delta.x * scale.x, -delta.y * scale.y, 0f);
	}

	public virtual void Scroll(float delta)
	{
		if (scrollWheelFactor == 0f) return;
		Drag(new Vector2(0f, delta * scrollWheelFactor));
	}
}
