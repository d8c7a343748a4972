// Stand-in for NGUI's UIToggle: an on/off switch flipped by OnClick; runs onChange on each change and
// keeps at most one toggle of a group on.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	/// <summary>The toggle whose onChange list is running.</summary>
	public static UIToggle current;

	static List<UIToggle> mActive = new List<UIToggle>();

	public int group = 0;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mIsActive;

	public bool value
	{
		get { return mIsActive; }
		set
		{
			// In a group, one toggle stays on.
			if (group == 0 || value) Set(value);
		}
	}

	void OnEnable()
	{
		if (!mActive.Contains(this)) mActive.Add(this);
	}

	void OnDisable()
	{
		mActive.Remove(this);
	}

	void OnClick()
	{
		if (enabled) value = !value;
	}

	void Set(bool state)
	{
		if (mIsActive == state) return;
		if (state && group != 0)
		{
			foreach (UIToggle t in mActive.ToArray())
				if (t != this && t.group == group && t.value) t.Set(false);
		}
		mIsActive = state;
		EventDelegate.Execute(onChange, ref current, this);
	}
}
