// Stand-in for NGUI's NGUIMath: bounds of the widgets under a transform, from each widget's size, pivot
// and transform.
using UnityEngine;

public static class NGUIMath
{
	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		return CalculateRelativeWidgetBounds(trans, trans);
	}

	/// <summary>Bounds of content's widgets in relativeTo's local space.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		return CalculateBounds(content, relativeTo);
	}

	/// <summary>Bounds of the widgets in world space.</summary>
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		return CalculateBounds(trans, null);
	}

	static Bounds CalculateBounds(Transform content, Transform relativeTo)
	{
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		if (content == null) return b;
		bool any = false;
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled) continue;
			Vector2 po = w.pivotOffset;
			float x0 = -po.x * w.width, y0 = -po.y * w.height;
			float[] xs = { x0, x0 + w.width };
			float[] ys = { y0, y0 + w.height };
			foreach (float x in xs)
			{
				foreach (float y in ys)
				{
					Vector3 p = w.transform.TransformPoint(new Vector3(x, y, 0f));
					if (relativeTo != null) p = relativeTo.InverseTransformPoint(p);
					if (any) b.Encapsulate(p);
					else { b = new Bounds(p, Vector3.zero); any = true; }
				}
			}
		}
		return b;
	}
}
