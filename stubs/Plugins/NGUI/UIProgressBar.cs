// Stand-in for NGUI's UIProgressBar: a 0..1 value shown on its foreground widget, running onChange
// when the value changes.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	/// <summary>The bar whose onChange list is running.</summary>
	public static UIProgressBar current;

	public UIWidget foregroundWidget;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			mValue = v;
			UpdateForeground();
			EventDelegate.Execute(onChange, ref current, this);
		}
	}

	protected virtual void Start()
	{
		UpdateForeground();
	}

	/// <summary>A filled sprite shows the value as its fill amount.</summary>
	protected void UpdateForeground()
	{
		UISprite sp = foregroundWidget as UISprite;
		if (sp != null && sp.type == UISprite.Type.Filled) sp.fillAmount = mValue;
	}
}
