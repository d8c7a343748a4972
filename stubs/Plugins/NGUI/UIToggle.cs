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
	public UIWidget activeSprite;
	public bool startsActive = false;
	public bool optionCanBeNone = false;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mIsActive;
	bool mStarted;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) Init();
			// In a group, one toggle stays on unless the group allows none.
			if (group == 0 || value || optionCanBeNone) Set(value);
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

	void Start()
	{
		if (!mStarted) Init();
	}

	void OnClick()
	{
		if (enabled) value = !value;
	}

	void Init()
	{
		mStarted = true;
		mIsActive = startsActive;
		if (activeSprite != null) activeSprite.alpha = mIsActive ? 1f : 0f;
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
		if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;

		UIToggle prev = current;
		current = this;
		try { EventDelegate.Execute(onChange); }
		finally { current = prev; }
	}
}
