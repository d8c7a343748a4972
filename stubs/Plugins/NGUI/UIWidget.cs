// Stand-in for NGUI's UIWidget: the base of everything NGUI draws. Holds colour, size, depth and pivot;
// nothing is rendered.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	protected UIPanel mPanel;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; color = c; }
	}

	public int width
	{
		get { return mWidth; }
		set { SetDimensions(value, mHeight); }
	}

	public int height
	{
		get { return mHeight; }
		set { SetDimensions(mWidth, value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}


	/// <summary>The panel this widget belongs to: the nearest UIPanel among the parents.</summary>
	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
			return mPanel;
		}
	}

	/// <summary>Pivot as a fraction of the size: x 0 left .. 1 right, y 0 bottom .. 1 top.</summary>
	public Vector2 pivotOffset
	{
		get
		{
			int p = (int)mPivot;
			return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
		}
	}

	public void SetDimensions(int w, int h)
	{
		if (w < 0) w = 0;
		if (h < 0) h = 0;
		mWidth = w;
		mHeight = h;
	}

	/// <summary>Drops the cached panel so the next read finds the new parent's.</summary>
	public void ParentHasChanged()
	{
		mPanel = null;
	}

	public virtual void MarkAsChanged()
	{
	}

	/// <summary>Sizes the widget to its source art; a plain widget has none.</summary>
	public virtual void MakePixelPerfect()
	{
	}
}
