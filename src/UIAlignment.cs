/*
 * Lays out this object's active child widgets in one row or column, sorted by name and separated
 * by a margin, anchored at the local origin. RefreshAlignment runs on Start and on any Update
 * where needRefresh is set, including in the editor. It measures each child with NGUIMath bounds,
 * sums sizes and margins, picks a start offset, then places each child and clears the flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[ExecuteInEditMode]
public class UIAlignment : MonoBehaviour
{

	public enum Arrangement {Horizontal, Vertical}
	public enum Alignement {Bottom_Left, Center, Top_Right} 
	public Arrangement arrangement;
	public Alignement alignment = Alignement.Center;
	public bool useFixedSize; //Makes every element on the same size
	public float fixedSize = 100;
	public float margin = 10;

	public bool needRefresh;

	// Use this for initialization
	void Start ()
	{
		RefreshAlignment ();
	}

	private void Update()
	{
		if(needRefresh) 
			RefreshAlignment ();
	}

	public void RefreshAlignment ()
	{
		float sizeTotal = 0;
		List<Transform> transforms = new List<Transform>();
		List<Bounds> widgetBounds = new List<Bounds>();

		foreach (Transform child in transform)
		{
			if (child.gameObject.activeSelf == false)
				continue;
			// Children whose bounds have zero width or height are left where they are and take no
			// space.
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds (transform, child);
			if (b.size.x == 0 || b.size.y == 0)
				continue;
			child.localPosition = Vector3.zero;
			transforms.Add (child);
		}
		transforms.Sort (CompareTransforms);

		foreach(Transform child in transforms)
		{
			// Bounds are measured again after the child is moved to zero, so b.center is the
			// widget's offset from its own pivot.
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds (transform, child);
			if (b.size.x == 0 || b.size.y == 0)
				continue;
			if(arrangement == Arrangement.Horizontal)
				sizeTotal += useFixedSize ? fixedSize : b.size.x;
			else
				sizeTotal += useFixedSize ? fixedSize : b.size.y;
			widgetBounds.Add(b);
		}
		if (transforms.Count > 1)
			sizeTotal += margin * (transforms.Count - 1);

		//Discover init offset
		float tmpOffset = 0;
		// Bottom_Left keeps 0, so the first widget's edge sits on the origin.
		if (alignment == Alignement.Center)
			tmpOffset = - sizeTotal / 2;
		else if (alignment == Alignement.Top_Right)
			tmpOffset = - sizeTotal;

		// Reset loc position
		for(int i = 0; i < transforms.Count; i++)
		{
			Transform t = transforms[i];
			Bounds b = widgetBounds [i];
			Vector3 locPos = t.localPosition;

			if (useFixedSize)
			{
				if (arrangement == Arrangement.Horizontal)
					locPos.x = tmpOffset + fixedSize / 2;
				else
					locPos.y = tmpOffset + fixedSize / 2;
				tmpOffset += fixedSize + margin;
			} 
			else
			{
				if (arrangement == Arrangement.Horizontal)
				{
					// Centered widths 40 and 60 with margin 10: total 110, start -55, first at
					// -35, second at 25, each plus its center.x.
					locPos.x = tmpOffset + b.size.x / 2 + b.center.x;
					tmpOffset += b.size.x + margin;
				}
				else
				{
					locPos.y = tmpOffset + b.size.y / 2 + b.center.y;
					tmpOffset += b.size.y + margin;
				}
			}
			t.localPosition = locPos;
		}
		needRefresh = false;
	}

	int CompareTransforms(Transform t1, Transform t2)
	{
		return t1.name.CompareTo (t2.name);
	}
}
